using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// Defines the available client type (flags).
	/// </summary>
	[Serializable]
	[SuppressMessage("Microsoft.Usage", "CA2217:DoNotMarkEnumsWithFlags")]
	[Flags]
	// ReSharper disable InconsistentNaming
	public enum ClientTypes
	{
		/// <summary>
		/// No client type specified.
		/// </summary>
		None = 0,

		/// <summary>
		/// An internet client.
		/// </summary>
		[ComAliasName("ClmClientInterNet")]
		Internet = 4,

		/// <summary>
		/// Normal client type.
		/// </summary>
		[ComAliasName("ClmClientNormal")]
		Normal = 8,

		/// <summary>
		/// Trial client type.
		/// </summary>
		[ComAliasName("ClmClientInternetTrial")]
		Trial = 16,

		/// <summary>
		/// Partner (broker) client type.
		/// </summary>
		[ComAliasName("ClmClientBroker")]
		Broker = 32,

		/// <summary>
		/// Partner (IB) client type. Full responsibility.
		/// </summary>
		[ComAliasName("ClmClientIB")]
		Partner = 64,

		/// <summary>
		/// Liable partner (IB) client type. Has no responsibility/liability.
		/// </summary>
		[ComAliasName("ClmClientIBNotLiable")]
		NonLiablePartner = 128,

		/// <summary>
		/// Electronic Gateway Only client type.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "EGO")]
		[ComAliasName("ClmClientEGO")]
		EGO = 256,

		/// <summary>
		/// System client type.
		/// </summary>
		[ComAliasName("ClmClientSystem")]
		System = 512,

		/// <summary>
		/// B2B electronic interface to one of the systems clients.
		/// </summary>
		B2B = 1024,

		/// <summary>
		/// WebTrader session.
		/// </summary>
		WebTrader = 2048,

		/// <summary>
		///  All client types that are not associated with a partner (IB).
		/// </summary>
		[ComAliasName("ClmClientAllExceptIBs")]
		AllExceptPartners = ~(Partner | NonLiablePartner | System),

		/// <summary>
		///  All client types that are not associated with a liable partner (IB).
		/// </summary>
		[ComAliasName("ClmClientAllExceptLiableIBs")]
		AllExceptLiablePartners = ~(Partner | System),

		/// <summary>
		///  All client types that are not Trial accounts.
		/// </summary>
		[ComAliasName("ClmClientAllExceptTrial")]
		AllExceptTrial = ~(Trial | System),

		/// <summary>
		///  ALL client types above defined.
		/// </summary>
		[ComAliasName("ClmClientAllTypes")]
		AllTypes = ~(None),

		/// <summary>
		///  Standard credit acc types defined here .
		/// </summary>
		[ComAliasName("ClmClientAllClients")]
		AllClients = Normal | Partner | NonLiablePartner | Internet,
		TrialInvestor = Trial,
		Retail = Normal,
		PartnerUser = Partner,
		ProvidingServerDealingOffice = 0x1,
		ProvidingServerDemo = 0x2,
		Account = 0x1000,
		BackOffice = 0x2000,
		Banking = 0x4000,
		Corporate = 0x8000,
		DalnezaUser = 0x10000,
		DalnezaMasterUser = 0x20000,
		DalnezaAdministrator = 0x40000,
		DalnezaDeveloper = 0x80000,
		DispoNet_GuiClient = 0x100000,
		FundManager = 0x200000,
		IB = 0x400000,
		Ib = IB,
		IBAccount = 0x800000,
		IBCompound = 0x1000000,
		ISB = 0x2000000,
		MakoUser = 0x4000000,
		PartnerFund = 0x8000000,
		PartnerFundForMoneyMarket = 0x10000000,
		PrimaryBroker = 0x20000000,
		Professional = 0x40000000, 
	}
}
