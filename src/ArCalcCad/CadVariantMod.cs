/*
 * Models the loaded variant in memory as a tree of buildings and storeys plus flat indexes of its
 * objects. AddCadObject files each object three ways: by database id, by kind for the whole
 * variant and by kind within its storey; RemoveCadObject undoes all three. GetStorey creates
 * buildings and storeys on first use, so storeys must be registered before their objects are
 * added, or those objects stay out of the storey view. CadObjectsByKind groups objects by kind
 * name and hands out lists sorted by display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DbInterfaceDotNet;

namespace ArCalcCad
{
    /// <summary>
    /// CAD-Objekte nach Objektart
    /// </summary>
    public class CadObjectsByKind : SortedDictionary<string, List<CadObjectMod>>
    {
        /// <summary>
        /// Kind names are compared culture-sensitively and case-sensitively.
        /// </summary>
        public CadObjectsByKind() : base(StringComparer.CurrentCulture) { }

        public void Add(CadObjectMod cadObject)
        {
            // A null kind name is grouped under the empty key.
            string kind = cadObject.ObjectKind ?? "";
            List<CadObjectMod> list;
            if (!TryGetValue(kind, out list))
                Add(kind, list = new List<CadObjectMod>());
            list.Add(cadObject);
        }

        /// <summary>
        /// Searches every group instead of the object's current kind; a group that becomes empty
        /// keeps its key.
        /// </summary>
        public void Remove(CadObjectMod cadObject)
        {
            foreach (List<CadObjectMod> list in Values)
                list.Remove(cadObject);
        }

        /// <summary>
        /// die Objekte einer Objektart nach ihrem Anzeigetext
        /// </summary>
        public SortedList<string, CadObjectMod> SortedValues(string kind)
        {
            List<CadObjectMod> list;
            // A null or unknown kind gives an empty list.
            return ByDisplayText(kind != null && TryGetValue(kind, out list) ? list : new List<CadObjectMod>());
        }

        /// <summary>
        /// Objekte nach ihrem (eindeutigen) Anzeigetext
        /// </summary>
        public static SortedList<string, CadObjectMod> ByDisplayText(IEnumerable<CadObjectMod> cadObjects)
        {
            // Assigned through the indexer, so objects with equal display text collapse to the
            // last one; DisplayText contains the CAD id to avoid this.
            SortedList<string, CadObjectMod> sorted = new SortedList<string, CadObjectMod>();
            foreach (CadObjectMod cadObject in cadObjects)
                sorted[cadObject.DisplayText] = cadObject;
            return sorted;
        }
    }

    public class CadStoreyMod
    {
        public int Id { get; set; }
        public int BuildingId { get; set; }
        public string Name { get; set; }
        public CadObjectsByKind ObjectKinds { get; } = new CadObjectsByKind();

        public string DisplayName
        {
            // Falls back to the id when the name is null or empty, e.g. id 3 with name "" shows as
            // "3"; CadBuildingMod does the same.
            get { return string.IsNullOrEmpty(Name) ? Id.ToString() : Name; }
        }

        public SortedList<string, CadObjectMod> SortedObjects
        {
            // Flattens all kind groups of the storey into one list by display text.
            get { return CadObjectsByKind.ByDisplayText(ObjectKinds.Values.SelectMany(list => list)); }
        }
    }

    public class CadBuildingMod
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public SortedDictionary<int, CadStoreyMod> Storeys { get; } = new SortedDictionary<int, CadStoreyMod>();

        public string DisplayName
        {
            get { return string.IsNullOrEmpty(Name) ? Id.ToString() : Name; }
        }

        public CadStoreyMod GetStoreyById(int id)
        {
            CadStoreyMod storey;
            return Storeys.TryGetValue(id, out storey) ? storey : null;
        }
    }

    /// <summary>
    /// Variante (eine Zeichnung) eines Projekts mit ihren CAD-Objekten
    /// </summary>
    public class CadVariantMod
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ProjectId { get; set; }
        public string Number { get; set; }

        /// <summary>
        /// die Varianten des Projekts (Id, Name)
        /// </summary>
        public List<KeyValuePair<int, string>> Varianten { get; } = new List<KeyValuePair<int, string>>();

        /// <summary>
        /// Keyed by database id.
        /// </summary>
        public SortedDictionary<int, CadObjectMod> CadObjects { get; } = new SortedDictionary<int, CadObjectMod>();
        public SortedDictionary<int, CadBuildingMod> Buildings { get; } = new SortedDictionary<int, CadBuildingMod>();
        public CadObjectsByKind ObjectKinds { get; } = new CadObjectsByKind();

        public CadBuildingMod GetBuildingById(int id)
        {
            CadBuildingMod building;
            return Buildings.TryGetValue(id, out building) ? building : null;
        }

        /// <summary>
        /// Get-or-create; the names are used only when creating, so later calls with other names do
        /// not rename anything.
        /// </summary>
        public CadStoreyMod GetStorey(int buildingId, string buildingName, int storeyId, string storeyName)
        {
            CadBuildingMod building = GetBuildingById(buildingId);
            if (building == null)
                Buildings.Add(buildingId, building = new CadBuildingMod { Id = buildingId, Name = buildingName });
            CadStoreyMod storey = building.GetStoreyById(storeyId);
            if (storey == null)
                building.Storeys.Add(storeyId, storey = new CadStoreyMod { Id = storeyId, BuildingId = buildingId, Name = storeyName });
            return storey;
        }

        public void AddCadObject(CadObjectMod cadObject)
        {
            // Uses the indexer, so a repeated id replaces the entry in CadObjects.
            CadObjects[cadObject.Id] = cadObject;
            ObjectKinds.Add(cadObject);
            CadBuildingMod building = GetBuildingById(cadObject.BuildingId);
            // An object whose building or storey is not registered is still in CadObjects and the
            // variant-wide ObjectKinds, but under no storey.
            if (building != null && building.GetStoreyById(cadObject.StoreyId) != null)
                building.GetStoreyById(cadObject.StoreyId).ObjectKinds.Add(cadObject);
        }

        public void RemoveCadObject(CadObjectMod cadObject)
        {
            CadObjects.Remove(cadObject.Id);
            ObjectKinds.Remove(cadObject);
            foreach (CadBuildingMod building in Buildings.Values)
                foreach (CadStoreyMod storey in building.Storeys.Values)
                    storey.ObjectKinds.Remove(cadObject);
        }

        /// <summary>
        /// ist das Objekt in der Variante, geladen oder (queryDatabase) in der Datenbank
        /// </summary>
        public bool IsObjectInDatabase(string cadId, bool queryDatabase)
        {
            // With queryDatabase the table is counted for this variant and CAD id; otherwise only
            // the loaded objects are searched; Convert.ToInt64 takes the count in whatever integer
            // type it returns.
            if (queryDatabase)
                return Convert.ToInt64(DB.Get().Scalar("SELECT count(*) FROM cad_object WHERE variant_id = @p0 AND cad_id = @p1", Id, cadId)) > 0;
            foreach (CadObjectMod cadObject in CadObjects.Values)
                if (cadObject.CadId == cadId)
                    return true;
            return false;
        }
    }
}
