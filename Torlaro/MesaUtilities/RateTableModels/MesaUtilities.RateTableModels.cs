/*
 * Serializable types for billing rate tables, their entries and versions and changes of the
 * default table, plus RateTableVersionsFilter for choosing versions. None of them declares members
 * or logic here.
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
using MesaUtilities.PracticePacksModels;
using MesaUtilities.TrustTransactions;
using MesaUtilities.VendorModels;
using Models;

namespace MesaUtilities.RateTableModels
{
	[Serializable]
	public class BillingRateTable
	{
	}

	[Serializable]
	public class BillingRateTableEntry
	{
	}

	[Serializable]
	public class BillingRateTableFormModel
	{
	}

	[Serializable]
	public class BillingRateTableVersion
	{
	}

	[Serializable]
	public class ChangeDefaultRateTableModel
	{
	}

	[Serializable]
	public class DefaultRateTableChangeStatistics
	{
	}

	[Serializable]
	public class RateTableChangeOption
	{
	}

	[Serializable]
	public class RateTableExceptionsModel
	{
	}

	public enum RateTableVersionsFilter
	{
		/// <summary>
		/// All is the only value and takes 0, so a filter left at its default means All.
		/// </summary>
		All
	}
}
