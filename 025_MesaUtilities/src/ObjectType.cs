namespace MesaUtilities
{
	/// <summary>
	/// Object type numbers the client's screens name. Types with a MesaTypesBase number take it; the
	/// others have numbers of their own from 60 up, below the first custom object type (1000).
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
		public const int Association = 63;
		public const int OptimizationStage = 64;
		public const int SchemaLevel = 65;
		public const int PriceScenario = 66;
		public const int RuleSet = 67;
		public const int SplitScenario = 68;
		public const int ActionPlanType = 69;
		public const int AgreementType = 70;
		public const int InventoryType = 71;
		public const int RequestForProposalType = 72;
		public const int GeneralEventType = 73;
		public const int ExpenditureType = 74;
		public const int ExpenditureBudgetType = 75;
		public const int RevenueBudgetType = 76;
		public const int TallyType = 77;
		public const int WorkflowInstanceType = 78;
		public const int ItemCounterType = 79;
		public const int DeliverableGroupType = 80;
		public const int ProjectType = 81;
		public const int TemplateType = 82;
		public const int ProgramType = 83;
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
