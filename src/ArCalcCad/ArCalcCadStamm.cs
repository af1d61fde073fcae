using System.Collections.Generic;
using System.Data;
using Cutil2dll;
using DbInterfaceDotNet;

namespace ArCalcCad
{
    /// <summary>
    /// Stammdaten: Version der Datenbank, Projekte der Norm
    /// </summary>
    public static class ArCalcCadStamm
    {
        /// <summary>
        /// Version der Datenbank; Stammdaten ab MinImportDBVersion lassen sich importieren
        /// </summary>
        public const double DBVersion = 2.1;
        public const double MinImportDBVersion = 2.0;

        /// <summary>
        /// die Projekte der Norm nach Nummer, jedes mit seinen Varianten
        /// </summary>
        public static SortedList<string, CadVariantMod> GetProjects(Norm norm)
        {
            SortedList<string, CadVariantMod> projects = new SortedList<string, CadVariantMod>();
            foreach (DataRow row in DB.Get().Select("SELECT p.id, p.number, v.id AS variant_id, v.name FROM cad_project p LEFT JOIN cad_variant v ON v.project_id = p.id WHERE p.norm_id = @p0 ORDER BY p.number, v.name", norm.Id).Rows)
            {
                string number = (string)row["number"];
                CadVariantMod project;
                if (!projects.TryGetValue(number, out project))
                    projects.Add(number, project = new CadVariantMod { ProjectId = (int)row["id"], Number = number });
                if (row["variant_id"] is int)
                    project.Varianten.Add(new KeyValuePair<int, string>((int)row["variant_id"], (string)row["name"]));
            }
            return projects;
        }
    }
}
