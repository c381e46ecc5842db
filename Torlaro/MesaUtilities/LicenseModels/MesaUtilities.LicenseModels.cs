/*
 * Declares the license and device-verification model types of MesaUtilities.LicenseModels. The
 * classes carry the [Serializable] attribute, so binary serialization writes their fields; the
 * enum serializes as its underlying integer value.
 */
using System;
using System.Collections.Generic;
using MesaUtilities;
using MesaUtilities.CommonModels;
using MesaUtilities.ConsolidatedBillModels;
using MesaUtilities.EntityFramework;
using MesaUtilities.InvoiceModels;
using MesaUtilities.MesaAccountingModels;
using MesaUtilities.PracticePacksModels;
using MesaUtilities.RateTableModels;
using MesaUtilities.TrustTransactions;
using MesaUtilities.VendorModels;
using Models;

namespace MesaUtilities.LicenseModels
{
	[Serializable]
	public class DeviceVerificationMethod
	{
	}

	public enum DeviceVerificationMethodTypes
	{
	}

	[Serializable]
	public class DeviceVerificationResults
	{
	}

	[Serializable]
	public class PrebillApprovalLicense
	{
	}

	[Serializable]
	public class TorlaroLicense
	{
	}
}
