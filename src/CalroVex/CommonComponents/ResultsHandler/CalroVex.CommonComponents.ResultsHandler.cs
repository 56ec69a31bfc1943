namespace CalroVex.CommonComponents.ResultsHandler
{
    public static class InstrumentGeneral
    {
        /// <summary>
        /// Rheometer types; a lowered member name is also the type name that a data file may give.
        /// </summary>
        public enum InstrumentType
        {
            Discovery_Hr_1,
            Discovery_Hr_2,
            Discovery_Hr_3,
            Trios_Hr_10,
            Trios_Hr_20,
            Trios_Hr_30,
            Dma_Arg2
        }
    }
}
