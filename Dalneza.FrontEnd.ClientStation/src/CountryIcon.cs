/*
 * Numbers the country icons from 3000 upward: one entry per country, a generic entry and the
 * European Union. This keeps them clear of the chart icons (2100 to 2238) and the study icons
 * (2200 to 2229) declared alongside.
 */
namespace Dalneza.FrontEnd.ClientStation
{
	public enum CountryIcon
	{
		/// <summary>
		/// Generic takes the base value 3000 and each later member adds one, so all 59 members fill
		/// 3000 to 3058 with no gaps or repeats.
		/// </summary>
		Generic = 3000,
		Argentina = 3001,
		Australia = 3002,
		Austria = 3003,
		Belgium = 3004,
		Bermuda = 3005,
		Brazil = 3006,
		Canada = 3007,
		CaymanIslands = 3008,
		CzechRepublic = 3009,
		China = 3010,
		Chile = 3011,
		Colombia = 3012,
		Curacao = 3013,
		Cyprus = 3014,
		Denmark = 3015,
		Egypt = 3016,
        Finland = 3017,
        France = 3018,
		Georgia = 3019,
		Germany = 3020,
		Greece = 3021,
        Hungary = 3022,
        HongKong = 3023,
        India = 3024,
		Indonesia = 3025,
        Ireland = 3026,
        Israel = 3027,
        Italy = 3028,
        Japan = 3029,
        Jersey = 3030,
        Kazakhstan = 3031,
        Luxembourg = 3032,
        Malta = 3033,
        MarshallIslands = 3034,
        Mexico = 3035,
        Monaco = 3036,
        Netherlands = 3037,
        NewZealand = 3038,
        Nowray = 3039,
        Panama = 3040,
        Peru = 3041,
        Philippines = 3042,
        Poland = 3043,
        Portugal = 3044,
        PuertoRico = 3045,
        Russia = 3046,
        Singapore = 3047,
        SouthAfrica = 3048,
        SouthKorea = 3049,
        Spain = 3050,
        Sweeden = 3051,
        Switzerland = 3052,
        Taiwan = 3053,
        Thailand = 3054,
        Turkey = 3055,
        UnitedKingdom = 3056,
        Usa = 3057,
		EuropeanUnion = 3058
	}
}
