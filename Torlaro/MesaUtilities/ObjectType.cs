namespace MesaUtilities
{
	/// <summary>
	/// Object type numbers the client's screens name. Types with a MesaTypesBase number take it; the
	/// others have numbers of their own, 60 to 65 but 63 (a chart) and from 120 up (the form designer
	/// names 44 and 66 to 88, the server 100 up), below the first custom object type (1000).
	/// </summary>
	public static partial class ObjectType
	{
		/// <summary>The organization (company) type.</summary>
		public const int AbOrg = MesaTypesBase.Company;
		public const int Forecast = MesaTypesBase.Forecast;
		public const int ForecastRollup = MesaTypesBase.Rollup;
		public const int FileObject = 60;
		public const int GroupTask = 61;
		public const int WorkSpace = 62;
		public const int Association = 138;
		public const int OptimizationStage = 64;
		public const int SchemaLevel = 65;
		public const int PriceScenario = 120;
		public const int RuleSet = 121;
		public const int SplitScenario = 122;
		public const int ActionPlanType = 123;
		public const int AgreementType = 124;
		public const int InventoryType = 125;
		public const int RequestForProposalType = 126;
		public const int GeneralEventType = 127;
		public const int ExpenditureType = 128;
		public const int ExpenditureBudgetType = 129;
		public const int RevenueBudgetType = 130;
		public const int TallyType = 131;
		public const int WorkflowInstanceType = 132;
		public const int ItemCounterType = 133;
		public const int DeliverableGroupType = 134;
		public const int ProjectType = 135;
		public const int TemplateType = 136;
		public const int ProgramType = 137;
	}

	/// <summary>Object types the user and group screens name.</summary>
	public static class ObjType
	{
		public const int User = (int)Concepts.User;
		public const int Contact = MesaTypesBase.Contact;
		public const int Group = ObjectType.Group;
	}

	/// <summary>Object types an object look-up can search.</summary>
	public enum LookupObjectType
	{
		User = Concepts.User
	}
}
