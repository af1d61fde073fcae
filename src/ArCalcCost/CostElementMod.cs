/*
 * Holds one catalogue cost element with its prices, quantity, CAD objects and cost rules. Betrag
 * is quantity times price. Rules are cached in CostAssigns by Id: GetCostAssigns fills the cache
 * from CostAssignBroker and InsertCostAssign keeps it in step, while UpdateCostAssign only writes
 * through the broker. The Sorted properties build new lists on every read, so callers get a
 * snapshot rather than a live view.
 */
using System.Collections.Generic;
using ArCalcCad;

namespace ArCalcCost
{
    /// <summary>
    /// Kostenelement des Katalogs: 1 Grobelement, 2 Elementgruppe, 3 Element, 4 Teilelement, 5 EA-Gruppe, 6 Elementart
    /// </summary>
    public class CostElementMod
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Catalogue depth 1 to 6, as listed in the class summary.
        /// </summary>
        public int Level { get; set; }
        public string Bezeichnung { get; set; }
        public string Einheit { get; set; }
        public string Beschreibung { get; set; }

        /// <summary>
        /// NPK-Hauptposition einer Elementart
        /// </summary>
        public int Haupt { get; set; }

        /// <summary>
        /// Preis im Katalog und in der Variante
        /// </summary>
        public double RefPreis { get; set; }
        public double Preis { get; set; }

        /// <summary>
        /// Menge: die Kosten seiner CAD-Objekte und die Mengen der Kinder (CostElementBroker.CalcValues)
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// hat selbst oder unter sich CAD-Objekte
        /// </summary>
        public bool HasCadObj { get; set; }

        public double Betrag
        {
            // Computed on each read and never stored; for example, Value 12.5 times Preis 80 gives
            // 1000.
            get { return Value * Preis; }
        }

        public string ToolTipText
        {
            // Falls back to Bezeichnung when Beschreibung is null or empty.
            get { return string.IsNullOrEmpty(Beschreibung) ? Bezeichnung : Beschreibung; }
        }

        public Dictionary<int, CadObjectMod> CadObjects { get; } = new Dictionary<int, CadObjectMod>();

        public Dictionary<int, CostAssignMod> CostAssigns { get; } = new Dictionary<int, CostAssignMod>();

        public SortedList<string, CadObjectMod> SortedCadObjects
        {
            get { return CadObjectsByKind.ByDisplayText(CadObjects.Values); }
        }

        public SortedList<string, CostAssignMod> SortedCostAssigns
        {
            get
            {
                // The key is object kind, value kind, then the Id padded to ten digits. Id 42
                // becomes 0000000042 and sorts before 100 within the same kinds, and distinct ids
                // keep same-kind rules apart.
                SortedList<string, CostAssignMod> sorted = new SortedList<string, CostAssignMod>();
                foreach (CostAssignMod costAssign in CostAssigns.Values)
                    sorted[costAssign.ObjectKind + " " + costAssign.ValueKind + " " + costAssign.Id.ToString("D10")] = costAssign;
                return sorted;
            }
        }

        public override string ToString()
        {
            return Name + " " + Bezeichnung;
        }

        public CostAssignMod GetCostAssignById(int id)
        {
            CostAssignMod costAssign;
            return CostAssigns.TryGetValue(id, out costAssign) ? costAssign : null;
        }

        public void InsertCostAssign(CostAssignMod costAssign)
        {
            // The broker call comes first. The entry is then stored under the Id the object holds
            // afterwards, replacing any entry with that Id.
            CostAssignBroker.InsertCostAssign(costAssign);
            CostAssigns[costAssign.Id] = costAssign;
        }

        public void UpdateCostAssign(CostAssignMod costAssign)
        {
            CostAssignBroker.UpdateCostAssign(costAssign);
        }

        /// <summary>
        /// liest die Regeln des Elements wieder aus der Datenbank
        /// </summary>
        public void GetCostAssigns(string costName)
        {
            // Cleared first so that rules gone from the database drop out; Add throws if the
            // broker returns two rules with the same Id.
            CostAssigns.Clear();
            foreach (CostAssignMod costAssign in CostAssignBroker.GetCostAssigns(costName))
                CostAssigns.Add(costAssign.Id, costAssign);
        }

        public void RemoveCadObject(CadObjectMod cadObject)
        {
            // A null object is ignored, and an unknown Id leaves the dictionary unchanged.
            if (cadObject != null)
                CadObjects.Remove(cadObject.Id);
        }
    }
}
