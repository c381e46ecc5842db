/*
 * Declares a COM interop binding for the Fusion global assembly cache interface, along with the
 * structs and constant enums its calls use. Every method keeps PreserveSig, so a failing HRESULT
 * comes back as an int rather than as an exception, and callers must test it. The runtime binds an
 * IUnknown-based ComImport interface by slot order, so the methods must stay in this order.
 * QueryAssemblyInfo fills an ASSEMBLY_INFO passed by ref, and UninstallAssembly reports its
 * outcome through pulDisposition.
 */
using System;
using System.Runtime.InteropServices;

namespace MesaUtilities
{
   // Managed definition of the Fusion global assembly cache interface
   [ComImport]
   [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   [Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
   public interface IAssemblyCache
   {
      /// <summary>
      /// pRefData is marshalled as a native array, and the returned disposition can be compared
      /// with IASSEMBLYCACHE_UNINSTALL_DISPOSITION values.
      /// </summary>
      [PreserveSig()]
      int UninstallAssembly(
          uint dwFlags,
          [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName,
          [MarshalAs(UnmanagedType.LPArray)] FUSION_INSTALL_REFERENCE[] pRefData,
          out uint pulDisposition);

      [PreserveSig()]
      int QueryAssemblyInfo(
          uint dwFlags,
          [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName,
          ref ASSEMBLY_INFO pAsmInfo);

      [PreserveSig()]
      int CreateAssemblyCacheItem(
          uint dwFlags,
          nint pvReserved,
          out IAssemblyCacheItem ppAsmItem,
          [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName);

      /// <summary>
      /// The scavenger comes back as a plain IUnknown object with no typed interface.
      /// </summary>
      [PreserveSig()]
      int CreateAssemblyScavenger(
          [MarshalAs(UnmanagedType.IUnknown)]
         out object ppAsmScavenger);

      [PreserveSig()]
      int InstallAssembly(
          uint dwFlags,
          [MarshalAs(UnmanagedType.LPWStr)] string pszManifestFilePath,
          [MarshalAs(UnmanagedType.LPArray)] FUSION_INSTALL_REFERENCE[] pRefData);
   }

   /// <summary>
   /// Sequential Unicode layout with the fields in this order matches the native record, so
   /// reordering or retyping a field breaks marshalling.
   /// </summary>
   [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
   public struct FUSION_INSTALL_REFERENCE
   {
      public uint cbSize;
      public uint dwFlags;
      public Guid guidScheme;
      public string szIdentifier;
      public string szNonCannonicalData;
   }

   [Flags]
   public enum ASM_CACHE_FLAGS
   {
      ASM_CACHE_ZAP = 0x1,
      ASM_CACHE_GAC = 0x2,
      ASM_CACHE_DOWNLOAD = 0x4,
   }

   [Flags]
   public enum ASM_CMP_FLAGS
   {
      NAME = 0x1,
      MAJOR_VERSION = 0x2,
      MINOR_VERSION = 0x4,
      BUILD_NUMBER = 0x8,
      REVISION_NUMBER = 0x10,
      PUBLIC_KEY_TOKEN = 0x20,
      CULTURE = 0x40,
      CUSTOM = 0x80,
      /// <summary>
      /// ALL ORs the eight bits 0x1 through 0x80, giving 0xFF; DEFAULT (0x100) lies outside it.
      /// </summary>
      ALL = (NAME | MAJOR_VERSION | MINOR_VERSION | REVISION_NUMBER | BUILD_NUMBER | PUBLIC_KEY_TOKEN | CULTURE | CUSTOM),
      DEFAULT = 0x100
   }

   [Flags]
   public enum ASM_DISPLAY_FLAGS
   {
      VERSION = 0x1,
      CULTURE = 0x2,
      PUBLIC_KEY_TOKEN = 0x4,
      PUBLIC_KEY = 0x8,
      CUSTOM = 0x10,
      PROCESSORARCHITECTURE = 0x20,
      LANGUAGEID = 0x40
   }

   public enum CREATE_ASM_NAME_OBJ_FLAGS
   {
      CANOF_PARSE_DISPLAY_NAME = 0x1,
      CANOF_SET_DEFAULT_VALUES = 0x2,
   }

   /// <summary>
   /// Values run from 1 to 6, and zero has no name.
   /// </summary>
   public enum IASSEMBLYCACHE_UNINSTALL_DISPOSITION
   {
      IASSEMBLYCACHE_UNINSTALL_DISPOSITION_UNINSTALLED = 1,
      IASSEMBLYCACHE_UNINSTALL_DISPOSITION_STILL_IN_USE = 2,
      IASSEMBLYCACHE_UNINSTALL_DISPOSITION_ALREADY_UNINSTALLED = 3,
      IASSEMBLYCACHE_UNINSTALL_DISPOSITION_DELETE_PENDING = 4,
      IASSEMBLYCACHE_UNINSTALL_DISPOSITION_HAS_INSTALL_REFERENCES = 5,
      IASSEMBLYCACHE_UNINSTALL_DISPOSITION_REFERENCE_NOT_FOUND = 6,
   }

   /// <summary>
   /// Members count up from zero, so ASM_NAME_MAX_PARAMS equals 20, the number of properties before
   /// it.
   /// </summary>
   public enum ASM_NAME
   {
      ASM_NAME_PUBLIC_KEY = 0,
      ASM_NAME_PUBLIC_KEY_TOKEN,
      ASM_NAME_HASH_VALUE,
      ASM_NAME_NAME,
      ASM_NAME_MAJOR_VERSION,
      ASM_NAME_MINOR_VERSION,
      ASM_NAME_BUILD_NUMBER,
      ASM_NAME_REVISION_NUMBER,
      ASM_NAME_CULTURE,
      ASM_NAME_PROCESSOR_ID_ARRAY,
      ASM_NAME_OSINFO_ARRAY,
      ASM_NAME_HASH_ALGID,
      ASM_NAME_ALIAS,
      ASM_NAME_CODEBASE_URL,
      ASM_NAME_CODEBASE_LASTMOD,
      ASM_NAME_NULL_PUBLIC_KEY,
      ASM_NAME_NULL_PUBLIC_KEY_TOKEN,
      ASM_NAME_CUSTOM,
      ASM_NAME_NULL_CUSTOM,
      ASM_NAME_MVID,
      ASM_NAME_MAX_PARAMS
   }

   public enum IASSEMBLYCACHE_INSTALL_FLAG
   {
      IASSEMBLYCACHE_INSTALL_FLAG_REFRESH = 1,
      IASSEMBLYCACHE_INSTALL_FLAG_FORCE_REFRESH = 2,
   }
}
