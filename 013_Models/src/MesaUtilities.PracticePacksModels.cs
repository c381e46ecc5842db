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

	[Serializable]
	public class ImportAutoNaming
	{
		public object ObjectType { get; set; }
		public object NamingText { get; set; }
		public object Active { get; set; }
	}

	[Serializable]
	public class ImportDocMergeTemplateModel
	{
		public object Id { get; set; }
		public object Name { get; set; }
		public Guid? ParentId { get; set; } //?
		public int? ObjectType { get; set; } //?
		public object BinaryData { get; set; }
		public object Revision { get; set; }
		public object Section { get; set; }
		public object Description { get; set; }
		public object IsPublic { get; set; }
		public object IsProtected { get; set; }
		public object Creator { get; set; }
		public object ModifiedBy { get; set; }
		public Guid ObjectId { get; set; }
	}

	[Serializable]
	public class ImportEmailMergeTemplateModel
	{
		public object Id { get; set; }
		public int? ObjectType { get; set; } //?
		public object TemplateName { get; set; }
		public object TemplateType { get; set; }
		public object Version { get; set; }
		public object Subject { get; set; }
		public object Sender { get; set; }
		public object EmailAddress { get; set; }
		public object Section { get; set; }
		public object Description { get; set; }
		public object IsPublic { get; set; }
		public object Protected { get; set; }
		public object Canned { get; set; }
		public object HtmlText { get; set; }
		public object Creator { get; set; }
		public object ModifiedBy { get; set; }
	}

	[Serializable]
	public class ImportFieldDropDown
	{
		public object ObjectType { get; set; }
		public object ItemType { get; set; }
		public object Label { get; set; }
		public object DataValue { get; set; }
		public string Value { get; set; }
	}

	[Serializable]
	public class ImportFieldModel
	{
		public int ObjectType { get; set; }
		public int ItemType { get; set; }
		public string Label { get; set; }
		public ItemCtrlType BulkType { get; set; }
		public string CtsDataType { get; set; }
		public int? LookupType { get; set; }
		public int LookupOptions { get; set; }
		public int Validations { get; set; }
		public bool Required { get; set; }
		public bool TrackChanges { get; set; }
		public int DefaultValueOptions { get; set; }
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
		public object DetailId { get; set; }
		public object ObjectType { get; set; }
		public object ItemType { get; set; }
		public object Position { get; set; }
	}

	[Serializable]
	public class ImportFormLayoutModel
	{
		public object Id { get; set; }
		public object Title { get; set; }
		public object ObjectType { get; set; }
	}

	[Serializable]
	public class ImportFormLayoutProperty
	{
		public object ParentId { get; set; }
		public object PropertyId { get; set; }
		public object Value { get; set; }
	}

	[Serializable]
	public class ImportFormLayoutPropertyDefinition
	{
		public object Id { get; set; }
		public object Name { get; set; }
		public object Label { get; set; }
		public int Context { get; set; }
		public int ValueType { get; set; }
		public int FieldType { get; set; }
	}

	[Serializable]
	public class ImportMergeTemplateImageModel
	{
		public object Id { get; set; }
		public object TemplateId { get; set; }
		public object ImageName { get; set; }
		public object BinaryData { get; set; }
	}

	[Serializable]
	public class ImportObjectModel
	{
		public object ObjectType { get; set; }
		public object PluralName { get; set; }
		public object SingularName { get; set; }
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
		public string Workflow { get; set; } //?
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
	public class WorkflowDefinition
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
