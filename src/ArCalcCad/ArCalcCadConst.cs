namespace ArCalcCad
{
    public static class ArCalcCadConst
    {
        /// <summary>
        /// Darstellung des CAD-Baums: Gebäude, Geschoss, Objektart oder nur Objektart
        /// </summary>
        public enum eViewTypes
        {
            eObjektart,
            eGruppen
        }

        /// <summary>
        /// Attribut-Id des Materials (Oberbegriffe und Synonyme)
        /// </summary>
        public const int AttrIdMaterial = 1;

        /// <summary>
        /// auch Objektarten zeigen, die nicht zu den Kosten gehören
        /// </summary>
        public static bool ShowAllObjectKinds { get; set; }
    }
}
