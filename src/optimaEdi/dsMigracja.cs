namespace optimaEdi
{
    public static class dsMigracja
    {
        /// <summary>The item group with the code grupa, or null when there is none.</summary>
        public static CDNTwrb1.ITwrGrupa getGrupaTwr(CDNBase.AdoSession Sesja, string grupa)
        {
            CDNBase.ICollection grupy = (CDNBase.ICollection)Sesja.CreateObject("CDN.TwrGrupy");
            return (CDNTwrb1.ITwrGrupa)grupy["TwG_Kod = '" + grupa.Replace("'", "''") + "'"];
        }
    }
}
