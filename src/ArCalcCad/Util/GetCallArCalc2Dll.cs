using DbInterfaceDotNet;

namespace ArCalcCad.Util
{
    /// <summary>
    /// Aufrufe, die Projekte, Varianten und Ersetzungen in der Datenbank bereinigen
    /// </summary>
    public static class GetCallArCalc2Dll
    {
        /// <summary>
        /// löscht die Variante mit ihren Objekten, Kosten und Preisen
        /// </summary>
        public static void DeleteVariant(int projectId, string variantName)
        {
            DB.Get().Execute("DELETE FROM cad_variant WHERE project_id = @p0 AND name = @p1", projectId, variantName);
        }

        /// <summary>
        /// löscht das Projekt mit allen Varianten
        /// </summary>
        public static void DeleteProject(int projectId)
        {
            DB.Get().Execute("DELETE FROM cad_project WHERE id = @p0", projectId);
        }

        /// <summary>
        /// entfernt Synonyme, die einem Oberbegriff oder einem früheren Synonym desselben Attributs gleichen
        /// </summary>
        public static void CorrectUserSubstitutions()
        {
            DB.Get().Execute(@"DELETE FROM subst_value s WHERE s.parent_id IS NOT NULL AND s.norm_id = @p0 AND EXISTS (
                SELECT 1 FROM subst_value o WHERE o.norm_id = s.norm_id AND o.attribute_id = s.attribute_id AND lower(o.value) = lower(s.value)
                AND (o.parent_id IS NULL OR o.id < s.id))", DB.Get().Norm.Id);
            CadSubstValueBroker.Load();
        }
    }
}
