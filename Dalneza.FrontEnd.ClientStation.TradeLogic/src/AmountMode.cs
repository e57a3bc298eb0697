namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Amount modes; the numbers are those of AmountInputFormat, to which the amount logic casts
    /// them. Vol is the plain volume in base units.
    /// </summary>
    public enum AmountMode
    {
        Vol = (int)Dalneza.Mits2.Communication.Clients.AmountInputFormat.SizeInTerms
    }
}
