/*
 * Declares COM interop interfaces for the Windows assembly cache (assembly enumerators, assembly
 * names, install references and cache items) along with shared enums for rights, list defaults,
 * credential checks, OS detection, item controls, views and object fields. The interfaces carry no
 * logic. The runtime maps each member onto the native interface by position, so an IAssemblyEnum
 * hands out IAssemblyName objects that callers then query. Most enums give several alias names to
 * one value, so every name in a group compares equal and converts to the same integer.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;

namespace MesaUtilities
{
    /// <summary>
    /// The two values are separate bits, but the enum has no [Flags], so their combination 3 has no
    /// name and prints as a plain number.
    /// </summary>
    public enum QUERYASMINFO_FLAG
    {
        QUERYASMINFO_FLAG_VALIDATE = 0x00000001,
        QUERYASMINFO_FLAG_GETSIZE = 0x00000002,
    }

    /// <summary>
    /// Member order must match the native vtable, because an IUnknown-based ComImport interface is
    /// called by slot position. Reordering or inserting a member sends calls to the wrong native
    /// method.
    /// </summary>
    [ComImport]
    [Guid("21b8916c-f28e-11d2-a473-00c04f8ef448")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAssemblyEnum
    {
        /// <summary>
        /// With PreserveSig, the native result code comes back as the int instead of being raised
        /// as an exception. A loop reading assemblies therefore has to test that code to know when
        /// to stop and whether ppName was filled.
        /// </summary>
        [PreserveSig]
        int GetNextAssembly
            (
                  IntPtr pvReserved,
            out   IAssemblyName ppName,
                  uint dwFlags
            );

        [PreserveSig]
        int Reset();

        [PreserveSig]
        int Clone(out IAssemblyEnum ppEnum);
    }

    [ComImport]
    [Guid("582dac66-e678-449f-aba6-6faaec8a9394")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInstallReferenceItem
    {
        /// <summary>
        /// The references arrive as a marshalled array in ppRefData, and the returned int is the
        /// native result to check before that array is used.
        /// </summary>
        [PreserveSig]
        int GetReference
            (
                [MarshalAs(UnmanagedType.LPArray)] out FUSION_INSTALL_REFERENCE[] ppRefData,
                uint dwFlags,
                IntPtr pvReserved
            );
    }

    [ComImport]
    [Guid("56b1a988-7c0c-4aa2-8639-c3eb5a90226f")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInstallReferenceEnum
    {
        /// <summary>
        /// Each call hands back the next item through ppRefItem and reports progress only in the
        /// returned code, which is how a caller detects the end of the set.
        /// </summary>
        [PreserveSig]
        int GetNextInstallReferenceItem
            (
                out   IInstallReferenceItem ppRefItem,
                      uint dwFlags,
                      IntPtr pvReserved
            );
    }

    /// <summary>
    /// Finalize keeps its native slot here. Because it is declared in an interface, it is an
    /// ordinary COM method and not a .NET finalizer.
    /// </summary>
    [ComImport]
    [Guid("CD193BC0-B4BC-11d2-9833-00C04FC31D2E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAssemblyName
    {
        [PreserveSig]
        int SetProperty
            (
                ASM_NAME PropertyId,
                IntPtr pvProperty,
                uint cbProperty
            );

        /// <summary>
        /// The value is written into caller-owned memory at pvProperty. pcbProperty carries that
        /// buffer's size in and is ref, so the call can change it on return.
        /// </summary>
        [PreserveSig]
        int GetProperty
            (
                ASM_NAME PropertyId,
                IntPtr pvProperty,
                ref uint pcbProperty
            );

        [PreserveSig]
        int Finalize();

        /// <summary>
        /// The StringBuilder needs a capacity of at least the count passed in pccDisplayName,
        /// because the native side writes that many characters into it. The count is ref so a
        /// different length can come back.
        /// </summary>
        [PreserveSig]
        int GetDisplayName
            (
                [Out][MarshalAs(UnmanagedType.LPWStr)] StringBuilder szDisplayName,
                ref uint pccDisplayName,
                ASM_DISPLAY_FLAGS dwDisplayFlags
            );

        /// <summary>
        /// ppv is returned as a raw interface pointer, so the runtime does not track its reference
        /// count. Under COM rules the caller releases it, for example with Marshal.Release.
        /// </summary>
        [PreserveSig]
        int BindToObject
            (
                ref Guid refIID,
                [MarshalAs(UnmanagedType.IUnknown)] object pUnkSink,
                [MarshalAs(UnmanagedType.IUnknown)] object pUnkContext,
                [MarshalAs(UnmanagedType.LPWStr)] String szCodeBase,
                Int64 llFlags,
                IntPtr pvReserved,
                uint cbReserved,
                out IntPtr ppv
            );

        /// <summary>
        /// The same buffer rule as GetDisplayName applies, with the count first: lpcwBuffer gives
        /// the StringBuilder's usable length and may be changed by the call.
        /// </summary>
        [PreserveSig]
        int GetName
            (
                ref uint lpcwBuffer,
            [Out][MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwzName
            );

        [PreserveSig]
        int GetVersion(out uint pdwVersionHi, out uint pdwVersionLow);

        /// <summary>
        /// The answer is the returned int itself, as with every PreserveSig member here, so it has
        /// to be compared against a result code rather than treated as a bool.
        /// </summary>
        [PreserveSig]
        int IsEqual(IAssemblyName pName, ASM_CMP_FLAGS dwCmpFlags);

        [PreserveSig]
        int Clone(out IAssemblyName pName);
    }

    /// <summary>
    /// None of these members carry PreserveSig, so a failing native result is raised as a
    /// COMException, and these void methods leave no code to inspect.
    /// </summary>
    [ComImport]
    [Guid("9E3AAEB4-D1CD-11D2-BAB9-00C04F8ECEAE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAssemblyCacheItem
    {
        void CreateStream
            (
                uint dwFlags,
                [MarshalAs(UnmanagedType.LPWStr)] String pszStreamName,
                uint dwFormat,
                uint dwFormatFlags,
                out System.Runtime.InteropServices.ComTypes.IStream ppIStream,
                ref Int64 puliMaxSize
            );

        void Commit(uint dwFlags, out Int64 pulDisposition);

        void AbortItem();
    }

    /// <summary>
    /// Each right uses a grant bit with its deny bit just above it (View 1 with DenyView 2, Relate
    /// 4 with DenyRelate 8, and so on). A mask such as View | DenyEdit = 0x21 therefore records a
    /// grant and a deny at once.
    /// </summary>
    [Flags]
    public enum SecurityRights
    {
        None = 0x00000000,
        View = 0x00000001,
        DenyView = 0x00000002,
        Relate = 0x00000004,
        DenyRelate = 0x00000008,
        Edit = 0x00000010,
        DenyEdit = 0x00000020,
        Delete = 0x00000040,
        DenyDelete = 0x00000080,
        /// <summary>
        /// FullRights holds grant bits only. Once any deny bit is set, a test with == FullRights
        /// fails (0x55 | DenyView = 0x57), while HasFlag(FullRights) still succeeds.
        /// </summary>
        FullRights = View | Relate | Edit | Delete,
        // The allow names IsAuthorized uses: the grant bits, which sum to 85 (1 + 4 + 16 + 64).
        Allow = View,
        AllowInherited = Relate,
        AllowExplicit = Edit,
        AllowObjectAdmin = Delete,
        // The server's names: each grant with its deny bit (read, create/relate, write, supervisor/delete).
        Read = View,
        Readonly = View,
        SeeRights = View,
        /// <summary>
        /// Because many names share one value, ToString on a value returns just one of its names,
        /// and the language does not fix which. Compare values, not name strings.
        /// </summary>
        cbsrView = View,
        SECURITY_RIGHTS_VIEW = View,
        NoReadonly = DenyView,
        SeeDeniedRights = DenyView,
        SECURITY_RIGHTS_C_VIEW = DenyView,
        Link = Relate,
        Blocked = Relate,
        CreateRights = Relate,
        SECURITY_RIGHTS_INSERT = Relate,
        NotBlocked = DenyRelate,
        CreateDeniedRights = DenyRelate,
        SECURITY_RIGHTS_C_INSERT = DenyRelate,
        Write = Edit,
        Modify = Edit,
        ModifyRights = Edit,
        CanNOTEditItem = Edit,
        SECURITY_RIGHTS_MODIFY = Edit,
        NoWrite = DenyEdit,
        ModifyDeniedRights = DenyEdit,
        SECURITY_RIGHTS_C_EDIT = DenyEdit,
        Supervisor = Delete,
        DeleteRights = Delete,
        SECURITY_RIGHTS_DELETE = Delete,
        NoSupervisor = DenyDelete,
        DeleteDeniedRights = DenyDelete,
        SECURITY_RIGHTS_C_DELETE = DenyDelete,
        AllowReadObject = View
    }

    /// <summary>
    /// Bits can combine, for example UserDefault | DefaultFromIni = 5. HasFlag(None) is true for
    /// every value, so test for None with == instead.
    /// </summary>
    [Flags]
    public enum ListDefault
    {
        None = 0x00000000,
        UserDefault = 0x00000001,
        SystemDefault = 0x00000002,
        /// <summary>The system default layout read from the defaults file.</summary>
        DefaultFromIni = 0x00000004,
        /// <summary>The system default layout of the dashboard lists.</summary>
        DefaultFromDashboard = 0x00000008,
        // Other names the callers use.
        NotSet = None,
        /// <summary>
        /// Default is SystemDefault (2) rather than a separate bit, so it matches any mask that has
        /// the system bit set.
        /// </summary>
        Default = SystemDefault
    }

    /// <summary>
    /// Valid is 0, so a field of this type that is never assigned reads as Valid, None and Success.
    /// The failure values run from 1 to 6 in declaration order, and inserting a member shifts those
    /// numbers.
    /// </summary>
    public enum UserCredentialsValidation
    {
        Valid,
        UserInvalid,
        PasswordEmpty,
        OverMaxCount,
        EmailEmpty,
        DuplicatesActive,
        DuplicatesInactive,
        // Other names the callers use.
        None = Valid,
        Success = Valid,
        MaximumReached = OverMaxCount,
        BlankEmail = EmailEmpty,
        MissingEmail = EmailEmpty,
        MissingPassword = PasswordEmpty,
        DuplicateUser = DuplicatesActive
    }

    /// <summary>
    /// Values rise from 0 to 10 in the listed order, with Unknown at -1. The Description text is
    /// reachable only through reflection on each member's DescriptionAttribute.
    /// </summary>
    public enum OSVersion
    {
        [Description("Unknown")]
        Unknown = -1,
        [Description("Windows 2000")]
        Windows2000 = 0,
        [Description("Windows XP")]
        WindowsXP = 1,
        [Description("Windows 2003")]
        Windows2003 = 2,
        [Description("Windows Vista")]
        WindowsVista = 3,
        [Description("Windows 2008")]
        Windows2008 = 4,
        [Description("Windows 7")]
        Windows7 = 5,
        [Description("Windows 2008 R2")]
        Windows2008R2 = 6,
        [Description("Windows 8")]
        Windows8 = 7,
        [Description("Windows Server 2012")]
        Windows2012 = 8,
        [Description("Windows 8.1")]
        Windows8_1 = 9,
        [Description("Windows Server 2012 R2")]
        Windows2012R2 = 10
    }

    /// <summary>
    /// Workstation is 0, so an unassigned value reads as Workstation rather than Other.
    /// </summary>
    public enum OSProductType
    {
        Other = -1,
        Workstation = 0,
        Server = 1
    }

    /// <summary>
    /// This enumerator represents the type of control behavior associated with an item.
    /// </summary>
    public enum ItemCtrlType
    {
        Invalid = -1,
        Generic = 0,
        Memo = 1,
        Lookup = 3,
        Address = 4,
        Phone = 5,
        Email = 6,
        // Other names the callers use.
        None = Invalid,
        Input = Generic,
        OptionList = Lookup,
        // The server's names: storage kinds (text in ObjectItemXRef, bulk text, look-ups, child addresses/phones/links) and its combo kinds.
        AddressStructured = 7,
        Numeric = 8,
        cbctCheckBox = 9,
        cbctImageCombo = 10,
        cbctSimpleCombo = 11,
        cbctRelationalCombo = 12,
        ITEMCTRL_FORMULA = 13,
        ITEMCTRL_FK_AUTOCOMP = 14,
        ITEMCTRL_DROPDOWNFK = 15,
        TextChar = Generic,
        Char = Generic,
        ITEMCTRL_TEXTBOX = Generic,
        TextualBlock = Generic,
        LongText = Memo,
        TextLong = Memo,
        /// <summary>
        /// LargeText is its own value, 16, while LongText, TextLong, Bulk and Text all equal Memo
        /// (1). A test for Memo therefore does not match LargeText.
        /// </summary>
        LargeText = 16,
        Bulk = Memo,
        ITEMCTRL_MLTEXTBOX = Memo,
        ITEMCTRL_LOOKUP = Lookup,
        LookupList = Lookup,
        DataList = Lookup,
        Relationships = Lookup,
        ChildList = Address,
        LineItem = AddressStructured,
        MultiLine = Phone,
        Link = Email,
        Undefined = Invalid,
        Unknown = Invalid,
        NullString = Invalid,
        Text = Memo,
        /// <summary>
        /// CheckBox equals AddressStructured (7), while cbctCheckBox is 9, so the two names hold
        /// different values.
        /// </summary>
        CheckBox = AddressStructured,
        MultiCombo = Phone,
        ComboBox = cbctSimpleCombo,
        ListView = ChildList,
        Reference = ITEMCTRL_DROPDOWNFK
    };

    /// <summary>
    /// This enumerator represents the type of a template.
    /// </summary>
    public enum TemplateType
    {
        None = -1,
        HTML = 0,
        WordDocument = 1,
        Letter = WordDocument
    };

    /// <summary>
    /// This enumerator represents the type of list cell information that can be set.
    /// </summary>
    public enum ListFieldType
    {
        /// <summary>
        /// Only Invalid is numbered explicitly, and the rest count up from it: Title is 0, through
        /// Custom at 5. Inserting a member shifts every value after it.
        /// </summary>
        Invalid = -1,
        Title,
        SubTitle,
        Sort,
        GridColumn,
        StandardGridColumn,
        Custom,
        Subtitle = SubTitle,
        Field = GridColumn
    };

    /// <summary>
    /// Bits combine, for example NameChanged | TypeChanged = 0x05. The aliases below reuse the same
    /// bits, and GuidChanged and Deleted have none.
    /// </summary>
    [Flags]
    public enum NameGuidTypeChanges
    {
        None = 0x00,
        NameChanged = 0x01,
        GuidChanged = 0x02,
        TypeChanged = 0x04,
        SubtypeChanged = 0x08,
        InactiveChanged = 0x10,
        Deleted = 0x20,
        // Other names the callers use for the same changes.
        Name = NameChanged,
        NAME_CHANGED = NameChanged,
        TYPE_CHANGED = TypeChanged,
        SubType = SubtypeChanged,
        Subtype = SubtypeChanged,
        SUBTYPE_CHANGED = SubtypeChanged,
        Inactive = InactiveChanged,
        InactiveStatus = InactiveChanged,
        STATUS_CHANGED = InactiveChanged
    }

    /// <summary>
    /// Numbering starts at 1, so an unassigned RecipientType reads 0, which matches no member.
    /// </summary>
    public enum RecipientType : int
    {
        To = 1,
        Cc = 2,
        Bcc = 3,
        From = 4,
        CC = Cc,
        BCC = Bcc
    }

    /// <summary>
    /// This enumerator contains a list of tabular view types so that tabular views can be filtered by type.
    /// </summary>
    public enum TabularViewType
    {
        /// <summary>
        /// Members are numbered implicitly from 0 to 14, so RelatedTab is 0 and the default. An
        /// unnumbered member added after RticTaskList would get TaskList + 1 = 4, the same value as
        /// Export.
        /// </summary>
        RelatedTab,
        ItemExplorer,
        CustomView,
        TaskList,
        Export,
        DuplicatesWorkbench,
        Lookup,
        HomePage,
        DefaultView,
        LookupField,
        CustomGrid,
        StandardGrid,
        SuperCustomGrid,
        Outlook,
        Mobile,
        // Other names the callers use.
        RelatedTabs = RelatedTab,
        From_Linked = RelatedTab,
        ResultsList = ItemExplorer,
        RticTaskList = TaskList
    };

    /// <summary>
    /// Values are explicit and not contiguous (Name is 1026, Filepath 1250), so they act as
    /// identifiers and cannot index an array. Count is an ordinary member worth 25, not the number
    /// of members.
    /// </summary>
    public enum ObjectField
    {
        None = 0,
        [Description("Active Status")]
        Status = 1,
        Class = 2,
        [Description("Creation Date")]
        Created = 3,
        [Description("Modification Date")]
        Modified = 4,
        Owner = 5,
        Creator = 6,
        ObjectID = 7,
        ObjectType = 8,
        ImportId = 9,
        AccessLevel = 10,
        OtherKey = 11,
        Priority = 12,
        FromLinked = 16,
        FromLinkedType = 17,
        RelationShip = 18,
        AutoAccept = 20,
        DocumentContent = 21,
        ScheduledFor = 22,
        ScheduledUsers = 23,
        EventType = 31,
        Originators = 24,
        Count = 25,
        Name = 1026,
        /// <summary>
        /// LastModifiedDate (13) is a separate value from Modified and its aliases (4).
        /// </summary>
        LastModifiedDate = 13,
        // Other names the callers use.
        Key = OtherKey,
        OwnerId = Owner,
        DateCreated = Created,
        DateModified = Modified,
        CreatedDate = Created,
        ModifiedDate = Modified,
        InActive = Status,
        AccessRights = AccessLevel,
        // Fields the server names (file objects, e-mail, report parameter objects).
        Description = 32,
        Lastname = 33,
        Number = 34,
        Username = 35,
        AssignedTo = 36,
        ReviewAssignedTo = 37,
        Agency = 38,
        Adjuster = 39,
        Reviewer = 40,
        Sentdate = 41,
        Filepath = 1250,
        Accessed = 43,
        Base64Format = 1411,
        Fileattributes = 45,
        Filesize = 46,
        Iscompressed = 47,
        Isencrypted = 48,
        Eligibilityfiscalyearbegindate = 49,
        Eligibilityfiscalyearenddate = 50,
        Billingpopulatesections = 51,
        Billingpopulatesectionsbegindate = 52,
        Billingpopulatesectionsenddate = 53,
        Claimnumber = 54,
        Claimdualnumber = 55,
        Mstype = 56,
        Providername = 57,
        Itemreviewdisplayname = 58,
        Originalisn = 59,
        Filtername = 60,
        Policynumber = 61,
        Subtype = Class,
        baseCurrency = 62
    }

    public enum SortDirection
    {
        /// <summary>
        /// Ascending is 0, so an unassigned direction reads as Ascending rather than NotSet. NotSet
        /// has to be set explicitly.
        /// </summary>
        Ascending = 0,
        Descending = 1,
        /// <summary>No direction chosen: the list's own sort applies.</summary>
        NotSet = -1,
        ASC = Ascending,
        DESC = Descending
    };

    /// <summary>
    /// This interface provides access to the actual schema definitions.
    /// </summary>
    public interface ISchema
    {
        /// <summary>
        /// Both lookups take plain ints rather than the enums above, so nothing in this signature
        /// restricts the object or item type values passed in.
        /// </summary>
        string ItemLabelGet(int objectType, int itemType);
        int LookupFieldTypeGet(int objectType, int linkedType, int subType);
    };
}
