/*
 * Keeps the cost elements of the current norm in one static dictionary keyed by name, together
 * with their rules, the prices of the loaded variant and the CAD objects assigned to them. Load
 * fills all of this in a fixed order: elements, rules through LoadCostAssigns, variant prices,
 * object links, then CalcValues for the quantities. The hierarchy lives only in names and levels:
 * a parent's name is a prefix of its children's names, and its level is lower.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ArCalcCad;
using DbInterfaceDotNet;

namespace ArCalcCost
{
    /// <summary>
    /// der Katalog der Norm mit Regeln, den Preisen der Variante und den zugeordneten CAD-Objekten
    /// </summary>
    public static class CostElementBroker
    {
        /// <summary>
        /// Ordinal sort puts every name before all names that extend it, e.g. 1, 101, 10101, and
        /// CalcValues relies on this.
        /// </summary>
        public static SortedDictionary<string, CostElementMod> CostElements { get; } = new SortedDictionary<string, CostElementMod>(StringComparer.Ordinal);

        public static void Load()
        {
            // Clearing first makes a repeated Load start over; a duplicate name in the table makes
            // Add throw.
            CostElements.Clear();
            DB db = DB.Get();
            foreach (DataRow row in db.Select("SELECT * FROM cost_element WHERE norm_id = @p0", db.Norm.Id).Rows)
            {
                // Among the columns, einheit falls back to an empty string and beschreibung may
                // stay null; the other casts need non-null values.
                CostElementMod costElement = new CostElementMod
                {
                    Id = (int)row["id"],
                    Name = (string)row["name"],
                    Level = (int)row["level"],
                    Bezeichnung = (string)row["bezeichnung"],
                    Einheit = row["einheit"] as string ?? "",
                    Beschreibung = row["beschreibung"] as string,
                    Haupt = (int)row["haupt"],
                    RefPreis = (double)row["ref_preis"]
                };
                CostElements.Add(costElement.Name, costElement);
            }
            LoadCostAssigns();

            CadVariantMod variant = CadVariantBroker.CadVariant;
            // Without a loaded variant, prices stay unset and no objects are linked, so CalcValues
            // yields zero everywhere.
            if (variant != null)
            {
                foreach (DataRow row in db.Select("SELECT e.name, p.preis FROM cost_price p JOIN cost_element e ON e.id = p.cost_element_id WHERE p.variant_id = @p0", variant.Id).Rows)
                    CostElements[(string)row["name"]].Preis = (double)row["preis"];
                // Links each object to every element named in its costs; cost names with no
                // matching element are skipped.
                foreach (CadObjectMod cadObject in variant.CadObjects.Values)
                    foreach (CadObjectCostMod cost in cadObject.Costs.Values)
                    {
                        CostElementMod costElement = GetCostElementByName(cost.CostName);
                        if (costElement != null)
                            costElement.CadObjects[cadObject.Id] = cadObject;
                    }
            }
            CalcValues();
        }

        public static void LoadCostAssigns()
        {
            // Clears all rule lists first so a reload after an import keeps no old rules; rules
            // for unknown element names are dropped.
            foreach (CostElementMod costElement in CostElements.Values)
                costElement.CostAssigns.Clear();
            foreach (CostAssignMod costAssign in CostAssignBroker.GetCostAssigns(null))
            {
                CostElementMod costElement = GetCostElementByName(costAssign.CostName);
                if (costElement != null)
                    costElement.CostAssigns.Add(costAssign.Id, costAssign);
            }
        }

        /// <summary>
        /// gibt den geladenen Katalog frei
        /// </summary>
        public static void Unload()
        {
            CostElements.Clear();
        }

        public static CostElementMod GetCostElementByName(string name)
        {
            CostElementMod costElement;
            // A null or unknown name gives null.
            return name != null && CostElements.TryGetValue(name, out costElement) ? costElement : null;
        }

        /// <summary>
        /// das übergeordnete Element: das tiefere der Elemente, mit deren Namen der Name beginnt
        /// </summary>
        public static CostElementMod GetParent(CostElementMod costElement)
        {
            // Among the elements of lower level whose name is a prefix, this picks the one with
            // the highest level. For 10101 at level 3, with 1 at level 1 and 101 at level 2, the
            // parent is 101.
            CostElementMod parent = null;
            foreach (CostElementMod candidate in CostElements.Values)
                if (candidate.Level < costElement.Level && costElement.Name.StartsWith(candidate.Name, StringComparison.Ordinal)
                    && (parent == null || candidate.Level > parent.Level))
                    parent = candidate;
            return parent;
        }

        /// <summary>
        /// das Element und alle darunter
        /// </summary>
        public static SortedList<string, CostElementMod> GetElementArten(CostElementMod costElement)
        {
            // Includes the element itself, since its name starts with itself and the level test
            // uses >=.
            SortedList<string, CostElementMod> arten = new SortedList<string, CostElementMod>(StringComparer.Ordinal);
            foreach (CostElementMod candidate in CostElements.Values)
                if (candidate.Level >= costElement.Level && candidate.Name.StartsWith(costElement.Name, StringComparison.Ordinal))
                    arten.Add(candidate.Name, candidate);
            return arten;
        }

        /// <summary>
        /// Mengen: die Kosten der CAD-Objekte jedes Elements plus die Mengen seiner Kinder
        /// </summary>
        public static void CalcValues()
        {
            List<CostElementMod> elements = new List<CostElementMod>(CostElements.Values);
            foreach (CostElementMod costElement in elements)
            {
                // First pass: Value is the sum of the costs that this element's objects carry
                // under its name, and HasCadObj says whether it has objects of its own.
                costElement.Value = 0;
                costElement.HasCadObj = costElement.CadObjects.Count > 0;
                foreach (CadObjectMod cadObject in costElement.CadObjects.Values)
                {
                    CadObjectCostMod cost = cadObject.GetCadObjectCostByName(costElement.Name);
                    if (cost != null)
                        costElement.Value += cost.Value;
                }
            }
            // Kinder stehen nach ihren Eltern
            for (int i = elements.Count - 1; i >= 0; i--)
            {
                // Walking backwards adds a child's total to its parent only after the child has
                // received its own children's totals. If 10101 has 5 and 101 has 2, then 101 gets
                // 7 and 1 gets 7.
                CostElementMod parent = GetParent(elements[i]);
                if (parent != null)
                {
                    parent.Value += elements[i].Value;
                    parent.HasCadObj |= elements[i].HasCadObj;
                }
            }
        }

        /// <summary>
        /// neues Element unter parent: Name des Elternelements und die nächste freie Nummer
        /// </summary>
        public static CostElementMod NewCostElement(CostElementMod parent, int level, string bezeichnung)
        {
            // Tries 01, 02 and so on after the parent name and takes the first free one: under 101
            // with 10101 present, it returns 10102. D2 gives three digits from 100 on.
            int number = 1;
            while (CostElements.ContainsKey(parent.Name + number.ToString("D2")))
                number++;
            // The unit comes from the parent; the level comes from the caller.
            CostElementMod costElement = new CostElementMod { Name = parent.Name + number.ToString("D2"), Level = level, Bezeichnung = bezeichnung, Einheit = parent.Einheit };
            costElement.Id = Convert.ToInt32(DB.Get().Scalar("INSERT INTO cost_element (norm_id, name, level, bezeichnung, einheit) VALUES (@p0, @p1, @p2, @p3, @p4) RETURNING id",
                DB.Get().Norm.Id, costElement.Name, level, bezeichnung, costElement.Einheit));
            // The dictionary gets the element only after the insert has returned its id.
            CostElements.Add(costElement.Name, costElement);
            return costElement;
        }

        public static void UpdateCostElement(CostElementMod costElement)
        {
            // Only bezeichnung and ref_preis are written.
            DB.Get().Execute("UPDATE cost_element SET bezeichnung = @p1, ref_preis = @p2 WHERE id = @p0", costElement.Id, costElement.Bezeichnung, costElement.RefPreis);
        }

        public static void DeleteCostElement(CostElementMod costElement)
        {
            DB.Get().Execute("DELETE FROM cost_element WHERE id = @p0", costElement.Id);
            // Only this element's entry leaves the dictionary; elements whose names extend it
            // stay.
            CostElements.Remove(costElement.Name);
        }

        /// <summary>
        /// Preis des Elements in der geladenen Variante
        /// </summary>
        public static void SetPreis(CostElementMod costElement, double preis)
        {
            // Needs a loaded variant; the price is set in memory before the upsert for that
            // variant.
            costElement.Preis = preis;
            DB.Get().Execute("INSERT INTO cost_price (variant_id, cost_element_id, preis) VALUES (@p0, @p1, @p2) ON CONFLICT (variant_id, cost_element_id) DO UPDATE SET preis = @p2",
                CadVariantBroker.CadVariant.Id, costElement.Id, preis);
        }
    }
}
