/*
 * Holds the one variant currently loaded and links three sides: the drawing read through Bauad,
 * the variant's database tables and the in-memory CadVariantMod tree. SelectVariant opens the
 * drawing, finds or creates the project and the variant row, and Load rebuilds storeys, objects
 * and their values, formulas, attributes and costs from the database. NewCadObject and
 * UpdateCadObject read an object from the drawing and write it to the database before memory, both
 * through WriteObjectData. Lookups return null or -1 when no variant is loaded or the drawing
 * lacks the object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using arDotNet.Provider.Cad;
using DbInterfaceDotNet;

namespace ArCalcCad
{
    /// <summary>
    /// die geladene Variante (Zeichnung) mit ihren CAD-Objekten; jede Änderung geht sofort in die Datenbank
    /// </summary>
    public static class CadVariantBroker
    {
        /// <summary>
        /// Null until SelectVariant; SelectVariant and Reload each put a new instance here, so a
        /// reference kept elsewhere still points at the old tree.
        /// </summary>
        public static CadVariantMod CadVariant { get; private set; }

        /// <summary>
        /// öffnet die Zeichnung, sucht das Projekt nach seiner Nummer (oder legt es an) und die Variante
        /// nach dem Namen der Zeichnung (oder legt sie an) und lädt ihre Objekte
        /// </summary>
        public static CadVariantMod SelectVariant(string number, string fileName)
        {
            // The drawing is opened before anything else, so a missing file throws before any
            // database row is written.
            if (!Bauad.OpenBauad(fileName))
                throw new FileNotFoundException(fileName);
            DB db = DB.Get();
            DataCollectionCadProject projects = db.NewDataCollectionCadProject();
            // The project is looked up within the current norm; if several match, the first is
            // used.
            projects.SelectByNumber(db.Norm.Id, number);
            DataObjectCadProject project = projects.Count > 0 ? projects[0] : null;
            if (project == null)
            {
                // A new project gets the number as its name as well.
                project = new DataObjectCadProject(projects);
                project.ProjectId.NewId();
                project.Number.Value = number;
                project.Name.Value = number;
                project.Save(null);
            }
            string name = Path.GetFileNameWithoutExtension(fileName);
            // Scalar yields null when no variant row matches, and the ?? then inserts one and
            // takes the returned id; a variant is found by project and file name without
            // extension, so for "x\y\Haus1.ext" the name is "Haus1" and a drawing of that name in
            // another folder maps to the same variant.
            object id = db.Scalar("SELECT id FROM cad_variant WHERE project_id = @p0 AND name = @p1", project.ProjectId.Value, name)
                ?? db.Scalar("INSERT INTO cad_variant (project_id, name) VALUES (@p0, @p1) RETURNING id", project.ProjectId.Value, name);
            // Scalar returns object, hence Convert.ToInt32.
            CadVariant = new CadVariantMod { Id = Convert.ToInt32(id), Name = name, ProjectId = project.ProjectId.Value, Number = number };
            Load();
            return CadVariant;
        }

        /// <summary>
        /// liest die Variante wieder aus der Datenbank
        /// </summary>
        public static void Reload()
        {
            if (CadVariant == null)
                return;
            // The new instance keeps only id, name, project id and number; Varianten is not
            // carried over.
            CadVariant = new CadVariantMod { Id = CadVariant.Id, Name = CadVariant.Name, ProjectId = CadVariant.ProjectId, Number = CadVariant.Number };
            Load();
        }

        /// <summary>
        /// Storeys are loaded first because AddCadObject files an object under its storey only when
        /// building and storey already exist; objects are collected in a local dictionary so their
        /// child rows are attached before the objects are added to the variant.
        /// </summary>
        private static void Load()
        {
            DB db = DB.Get();
            int variantId = CadVariant.Id;
            // GetStorey creates the building and storey on first use.
            foreach (DataRow row in db.Select("SELECT * FROM cad_storey WHERE variant_id = @p0", variantId).Rows)
                CadVariant.GetStorey((int)row["building_id"], (string)row["building_name"], (int)row["id"], (string)row["name"]);

            Dictionary<int, CadObjectMod> objects = new Dictionary<int, CadObjectMod>();
            foreach (DataRow row in db.Select("SELECT * FROM cad_object WHERE variant_id = @p0 ORDER BY id", variantId).Rows)
            {
                CadObjectMod obj = new CadObjectMod
                {
                    Id = (int)row["id"],
                    CadId = (string)row["cad_id"],
                    BuildingId = (int)row["building_id"],
                    StoreyId = (int)row["storey_id"],
                    ObjectKindId = (int)row["object_kind_id"],
                    DisplayText = (string)row["display_text"]
                };
                objects.Add(obj.Id, obj);
            }
            // Every value row is joined to an object of this variant, so its object_id is among
            // the objects just read.
            foreach (DataRow row in db.Select("SELECT v.* FROM cad_object_value v JOIN cad_object o ON o.id = v.object_id WHERE o.variant_id = @p0 ORDER BY v.id", variantId).Rows)
                objects[(int)row["object_id"]].Values.Add(new CadObjectValueMod { Id = (int)row["id"], ValueKindId = (int)row["value_kind_id"], CraftId = (int)row["craft_id"], Value = (double)row["value"] });
            // Formulas are keyed by value id and line number; a repeated pair would make Add
            // throw.
            foreach (DataRow row in db.Select("SELECT f.*, v.object_id FROM cad_object_formula f JOIN cad_object_value v ON v.id = f.value_id JOIN cad_object o ON o.id = v.object_id WHERE o.variant_id = @p0", variantId).Rows)
                objects[(int)row["object_id"]].Formulas.Add(CadObjectMod.FormulaKey((int)row["value_id"], (int)row["line_no"]),
                    new CadObjectFormulaMod { ValueId = (int)row["value_id"], Formula = (string)row["formula"], DocuText = (string)row["docu_text"], Value = (double)row["value"] });
            foreach (DataRow row in db.Select("SELECT a.* FROM cad_object_attribute a JOIN cad_object o ON o.id = a.object_id WHERE o.variant_id = @p0 ORDER BY a.id", variantId).Rows)
                objects[(int)row["object_id"]].Attributes.Add(new CadObjectAttributeMod { AttributeId = (int)row["attribute_id"], Value = (string)row["value"] });
            foreach (DataRow row in db.Select("SELECT c.* FROM cad_object_cost c JOIN cad_object o ON o.id = c.object_id WHERE o.variant_id = @p0", variantId).Rows)
            {
                CadObjectCostMod cost = new CadObjectCostMod { Id = (int)row["id"], CostName = (string)row["cost_name"], Value = (double)row["value"], Formula = (string)row["formula"], Auto = (bool)row["auto"] };
                // Costs are keyed by cost name through the indexer, so a later row with the same
                // name replaces the earlier one.
                objects[(int)row["object_id"]].Costs[cost.CostName] = cost;
            }
            foreach (CadObjectMod obj in objects.Values)
                CadVariant.AddCadObject(obj);
        }

        /// <summary>
        /// Linear search by CAD id; CadObjects is sorted by id, so with duplicates the lowest
        /// database id wins.
        /// </summary>
        public static CadObjectMod GetObjectByCADId(string cadId)
        {
            if (CadVariant != null)
                foreach (CadObjectMod obj in CadVariant.CadObjects.Values)
                    if (obj.CadId == cadId)
                        return obj;
            return null;
        }

        public static CadObjectMod GetObjectByObjectId(int id)
        {
            CadObjectMod obj = null;
            if (CadVariant != null)
                CadVariant.CadObjects.TryGetValue(id, out obj);
            return obj;
        }

        public static CadBuildingMod GetBuildingById(int id)
        {
            return CadVariant == null ? null : CadVariant.GetBuildingById(id);
        }

        /// <summary>
        /// Storeys are searched in every building; if two buildings share a storey id, the building
        /// with the lowest id wins because Buildings is sorted by id.
        /// </summary>
        public static CadStoreyMod GetStoreyById(int id)
        {
            if (CadVariant != null)
                foreach (CadBuildingMod building in CadVariant.Buildings.Values)
                    if (building.GetStoreyById(id) != null)
                        return building.GetStoreyById(id);
            return null;
        }

        /// <summary>
        /// Geschoss des Objekts in der Zeichnung, -1 wenn die Zeichnung es nicht hat
        /// </summary>
        public static int GetStoreyOfObject(string cadId)
        {
            // Reads the storey from the drawing, not from the database.
            BauadObject bauadObject = Bauad.GetObject(cadId);
            return bauadObject == null ? -1 : bauadObject.StoreyId;
        }

        public static bool HasObjectKindChanged(CadObjectMod obj)
        {
            BauadObject bauadObject = Bauad.GetObject(obj.CadId);
            CadObjectKindMod kind = bauadObject == null ? null : CadObjectKindBroker.GetObjectKindByName(bauadObject.ObjectKind);
            // Also true when the drawing lacks the object or its kind name is not a loaded object
            // kind.
            return kind == null || kind.Id != obj.ObjectKindId;
        }

        /// <summary>
        /// liest das Objekt aus der Zeichnung und legt es an; null, wenn die Zeichnung es nicht hat,
        /// seine Objektart unbekannt ist oder es (von einer anderen Sitzung) schon in der Datenbank steht
        /// </summary>
        public static CadObjectMod NewCadObject(string cadId)
        {
            BauadObject bauadObject = Bauad.GetObject(cadId);
            CadObjectKindMod kind = bauadObject == null ? null : CadObjectKindBroker.GetObjectKindByName(bauadObject.ObjectKind);
            // The database is queried rather than the loaded objects, so a row written by another
            // session is also seen.
            if (CadVariant == null || kind == null || CadVariant.IsObjectInDatabase(cadId, true))
                return null;
            DB db = DB.Get();
            // ON CONFLICT DO NOTHING lets each new object on an existing storey insert the storey
            // row without an error; the storey row reuses the drawing's storey and building ids.
            db.Execute("INSERT INTO cad_storey (variant_id, id, building_id, building_name, name) VALUES (@p0, @p1, @p2, @p3, @p4) ON CONFLICT DO NOTHING",
                CadVariant.Id, bauadObject.StoreyId, bauadObject.BuildingId, bauadObject.BuildingName, bauadObject.StoreyName);
            // The storey is registered in memory before AddCadObject so the object is filed under
            // it.
            CadVariant.GetStorey(bauadObject.BuildingId, bauadObject.BuildingName, bauadObject.StoreyId, bauadObject.StoreyName);
            CadObjectMod obj = new CadObjectMod { CadId = cadId, BuildingId = bauadObject.BuildingId, StoreyId = bauadObject.StoreyId, ObjectKindId = kind.Id };
            // A drawing object named "Wand 3" with CAD id "A7" gets "Wand 3 (A7)".
            obj.DisplayText = DisplayText(bauadObject);
            // The object row must exist before WriteObjectData, because the value and attribute
            // rows refer to obj.Id.
            obj.Id = Convert.ToInt32(db.Scalar("INSERT INTO cad_object (variant_id, cad_id, building_id, storey_id, object_kind_id, display_text) VALUES (@p0, @p1, @p2, @p3, @p4, @p5) RETURNING id",
                CadVariant.Id, cadId, obj.BuildingId, obj.StoreyId, obj.ObjectKindId, obj.DisplayText));
            WriteObjectData(obj, bauadObject);
            CadVariant.AddCadObject(obj);
            return obj;
        }

        /// <summary>
        /// liest Werte, Formeln und Attribute des Objekts wieder aus der Zeichnung
        /// </summary>
        public static void UpdateCadObject(CadObjectMod obj)
        {
            BauadObject bauadObject = Bauad.GetObject(obj.CadId);
            // When the drawing lacks the object, database and memory keep their old data.
            if (bauadObject == null)
                return;
            obj.DisplayText = DisplayText(bauadObject);
            DB.Get().Execute("UPDATE cad_object SET display_text = @p1 WHERE id = @p0", obj.Id, obj.DisplayText);
            // Old values and attributes are removed before WriteObjectData inserts the new ones;
            // building, storey, object kind and costs are not touched.
            DB.Get().Execute("DELETE FROM cad_object_value WHERE object_id = @p0", obj.Id);
            DB.Get().Execute("DELETE FROM cad_object_attribute WHERE object_id = @p0", obj.Id);
            WriteObjectData(obj, bauadObject);
        }

        /// <summary>
        /// der Anzeigetext ist eindeutig: Name und CAD-Id
        /// </summary>
        private static string DisplayText(BauadObject bauadObject)
        {
            // The CAD id in brackets makes the text unique, which CadObjectsByKind.ByDisplayText
            // depends on.
            return bauadObject.Name + " (" + bauadObject.CadId + ")";
        }

        /// <summary>
        /// Clears the in-memory lists and rebuilds them from the drawing but only inserts rows, so
        /// the caller must first remove old rows: UpdateCadObject deletes them and a new object has
        /// none.
        /// </summary>
        private static void WriteObjectData(CadObjectMod obj, BauadObject bauadObject)
        {
            DB db = DB.Get();
            obj.Values.Clear();
            obj.Formulas.Clear();
            obj.Attributes.Clear();
            foreach (BauadValue bauadValue in bauadObject.Values)
            {
                CadValueKindMod valueKind = CadValueKindBroker.GetValueKindByName(bauadValue.Kind);
                // Values whose kind name is not a loaded value kind are skipped.
                if (valueKind == null)
                    continue;
                CadCraftMod craft = CadCraftBroker.GetCraftByName(bauadValue.Craft);
                // A craft name that is not loaded gives CraftId 0.
                CadObjectValueMod value = new CadObjectValueMod { ValueKindId = valueKind.Id, CraftId = craft == null ? 0 : craft.Id, Value = bauadValue.Value };
                value.Id = Convert.ToInt32(db.Scalar("INSERT INTO cad_object_value (object_id, value_kind_id, craft_id, value) VALUES (@p0, @p1, @p2, @p3) RETURNING id",
                    obj.Id, value.ValueKindId, value.CraftId, value.Value));
                obj.Values.Add(value);
                // The line number is the 0-based position in the drawing's formula list; it is
                // stored as line_no and is part of the formula key.
                for (int line = 0; line < bauadValue.Formulas.Count; line++)
                {
                    BauadFormula bauadFormula = bauadValue.Formulas[line];
                    CadObjectFormulaMod formula = new CadObjectFormulaMod { ValueId = value.Id, Formula = bauadFormula.Text, DocuText = bauadFormula.DocuText, Value = bauadFormula.Value };
                    db.Execute("INSERT INTO cad_object_formula (value_id, line_no, formula, docu_text, value) VALUES (@p0, @p1, @p2, @p3, @p4)",
                        value.Id, line, formula.Formula, formula.DocuText, formula.Value);
                    obj.Formulas.Add(CadObjectMod.FormulaKey(value.Id, line), formula);
                }
            }
            foreach (KeyValuePair<string, string> pair in bauadObject.Attributes)
            {
                CadAttributeIdMod attr = CadObjectKindBroker.GetAttributeIdByName(pair.Key);
                // Attribute names that are not loaded are skipped.
                if (attr == null)
                    continue;
                db.Execute("INSERT INTO cad_object_attribute (object_id, attribute_id, value) VALUES (@p0, @p1, @p2)", obj.Id, attr.Id, pair.Value);
                obj.Attributes.Add(new CadObjectAttributeMod { AttributeId = attr.Id, Value = pair.Value });
            }
        }

        /// <summary>
        /// löscht das Objekt mit seinen Werten und Kosten
        /// </summary>
        public static void DelCadObject(CadObjectMod obj)
        {
            // Deletes only the cad_object row here, then drops the object from all in-memory
            // indexes.
            DB.Get().Execute("DELETE FROM cad_object WHERE id = @p0", obj.Id);
            if (CadVariant != null)
                CadVariant.RemoveCadObject(obj);
        }
    }
}
