/*
 * Serializable data records for moving schema definitions and templates: object types, fields and
 * their drop-down entries, form layouts and their properties, doc and email merge templates with
 * their images, auto-naming text and workflows. None of the types holds logic, so whatever code
 * builds or reads them decides what the values mean. A field is pinned by its ObjectType and
 * ItemType pair. Templates and images carry their content as raw bytes in BinaryData.
 */
using System;
using System.Collections.Generic;
using MesaUtilities;
using MesaUtilities.CommonModels;
using MesaUtilities.ConsolidatedBillModels;
using MesaUtilities.EntityFramework;
using MesaUtilities.InvoiceModels;
using MesaUtilities.LicenseModels;
using MesaUtilities.MesaAccountingModels;
using MesaUtilities.RateTableModels;
using MesaUtilities.TrustTransactions;
using MesaUtilities.VendorModels;
using Models;

namespace MesaUtilities.PracticePacksModels
{
	public enum CsvImportType
	{
	}

	[Serializable]
	public class FormLayoutDTO
	{
	}

	[Serializable]
	public class FormLayoutPropertiesDTO
	{
	}

	public interface IFormLayout
	{
	}

	/// <summary>
	/// Auto-naming text for one object type; Active is the only switch the record carries.
	/// </summary>
	[Serializable]
	public class ImportAutoNaming
	{
		public int ObjectType { get; set; }
		public string NamingText { get; set; }
		public bool Active { get; set; }
	}

	[Serializable]
	public class ImportDocMergeTemplateModel
	{
		public int Id { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// Nullable, so a template can have no parent Guid at all, unlike Creator, ModifiedBy and
		/// ObjectId, which are plain Guids and always hold some value.
		/// </summary>
		public Guid? ParentId { get; set; }
		/// <summary>
		/// Null is kept apart from 0, so a template bound to no object type can be told from one
		/// bound to type 0.
		/// </summary>
		public int? ObjectType { get; set; }
		/// <summary>
		/// The template's file content, held whole in memory and serialized with the rest of the
		/// record.
		/// </summary>
		public byte[] BinaryData { get; set; }
		public int Revision { get; set; }
		public string Section { get; set; }
		public string Description { get; set; }
		public bool IsPublic { get; set; }
		public bool IsProtected { get; set; }
		public Guid Creator { get; set; }
		public Guid ModifiedBy { get; set; }
		public Guid ObjectId { get; set; }
	}

	[Serializable]
	public class ImportEmailMergeTemplateModel
	{
		public int Id { get; set; }
		public int? ObjectType { get; set; }
		public string TemplateName { get; set; }
		public int TemplateType { get; set; }
		public string Version { get; set; }
		public string Subject { get; set; }
		public string Sender { get; set; }
		public string EmailAddress { get; set; }
		public string Section { get; set; }
		public string Description { get; set; }
		public bool IsPublic { get; set; }
		public bool Protected { get; set; }
		public bool Canned { get; set; }
		public string HtmlText { get; set; }
		public Guid Creator { get; set; }
		public Guid ModifiedBy { get; set; }
	}

	[Serializable]
	public class ImportFieldDropDown
	{
		/// <summary>
		/// ObjectType and ItemType together pick the field this entry belongs to; DataValue is the
		/// number stored for the entry, and Label and Value are its text.
		/// </summary>
		public int ObjectType { get; set; }
		public int ItemType { get; set; }
		public string Label { get; set; }
		public int DataValue { get; set; }
		public string Value { get; set; }
	}

	[Serializable]
	public class ImportFieldModel
	{
		public int ObjectType { get; set; }
		public int ItemType { get; set; }
		public string Label { get; set; }
		/// <summary>
		/// How the field is entered, as an ItemCtrlType value; CtsDataType below carries the data
		/// type as a string.
		/// </summary>
		public ItemCtrlType BulkType { get; set; }
		public string CtsDataType { get; set; }
		public int? LookupType { get; set; }
		public int LookupOptions { get; set; }
		public int Validations { get; set; }
		public bool Required { get; set; }
		public bool TrackChanges { get; set; }
		public int DefaultValueOptions { get; set; }
		/// <summary>
		/// Turns numbering on; the AutoIncrement_ properties below hold its settings as plain ints
		/// and are serialized whether or not this flag is set.
		/// </summary>
		public bool AutoIncrement { get; set; }
		public int AutoIncrement_Length { get; set; }
		public int AutoIncrement_CurrentMax { get; set; }
		public int AutoIncrement_Amount { get; set; }
		public int AutoIncrement_Lookup { get; set; }
		public int AutoIncrement_EnabledField { get; set; }
		public int TaggingType { get; set; }
	}

	[Serializable]
	public class ImportFormLayoutChainItem
	{
		public int DetailId { get; set; }
		public int ObjectType { get; set; }
		public int ItemType { get; set; }
		public int Position { get; set; }
	}

	[Serializable]
	public class ImportFormLayoutModel
	{
		public int Id { get; set; }
		public string Title { get; set; }
		public int ObjectType { get; set; }
	}

	[Serializable]
	public class ImportFormLayoutProperty
	{
		public int ParentId { get; set; }
		public int PropertyId { get; set; }
		public string Value { get; set; }
	}

	[Serializable]
	public class ImportFormLayoutPropertyDefinition
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string Label { get; set; }
		public int Context { get; set; }
		/// <summary>
		/// ValueType and FieldType are enums, so each serializes as its underlying number.
		/// </summary>
		public FormPropertyValueType ValueType { get; set; }
		public FormPropertyFieldType FieldType { get; set; }
	}

	[Serializable]
	public class ImportMergeTemplateImageModel
	{
		public int Id { get; set; }
		public int TemplateId { get; set; }
		public string ImageName { get; set; }
		/// <summary>
		/// The image's bytes, serialized whole with the record.
		/// </summary>
		public byte[] BinaryData { get; set; }
	}

	[Serializable]
	public class ImportObjectModel
	{
		public int ObjectType { get; set; }
		public string PluralName { get; set; }
		public string SingularName { get; set; }
		public int HideMode { get; set; }
		public int ShowMode { get; set; }
		public string IconKey { get; set; }
		public bool TrackDeletion { get; set; }
		public int FileSystemParent { get; set; }
		public int FileSystemParentLookup { get; set; }
		public int FolderCreationQueryId { get; set; }
	}

	[Serializable]
	public class ImportSettingsInfo
	{
	}

	[Serializable]
	public class ImportSettingsModel
	{
	}

	[Serializable]
	public class ImportWorkflowModel
	{
		/// <summary>
		/// WorkflowDefinition is marked [Serializable] in this file; serializing this wrapper needs
		/// that, since each field of a [Serializable] type must be serializable too.
		/// </summary>
		public WorkflowDefinition Workflow { get; set; }
	}

	[Serializable]
	public class PracticePacksExportRequirementsModel
	{
	}

	[Serializable]
	public class SystemFormula
	{
	}

	[Serializable]
	public class WorkflowActionViewModel
	{
	}

	[Serializable]
	public partial class WorkflowDefinition
	{
	}

	[Serializable]
	public class WorkflowMyTask
	{
	}

	[Serializable]
	public class WorkflowStatusLogItem
	{
	}
}
