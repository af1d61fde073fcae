/*
 * Holds a CAD object's data for calculation: its values and attributes, its formula lines and its
 * costs. Brokers turn the ids into display names. GetValues turns the value list into the table
 * ArCalcExpression evaluates, keyed the same way as the &id and &id.craft tokens. Costs are the
 * only part written to the database here: SetCadObjectCost and DeleteCadObjectCost change the row
 * and the Costs dictionary together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DbInterfaceDotNet;

namespace ArCalcCad
{
    /// <summary>
    /// Wert oder Attribut eines CAD-Objekts (Anzeige im DetailContainer)
    /// </summary>
    public abstract class CadObjectValAttrModBase
    {
        /// <summary>
        /// SortName orders the entries in GetSortedValuesAndAttributes, and DisplayValue is the
        /// text shown for each entry.
        /// </summary>
        public abstract string SortName { get; }
        public abstract string DisplayValue { get; }
    }

    public class CadObjectValueMod : CadObjectValAttrModBase
    {
        public int Id { get; set; }
        public int ValueKindId { get; set; }
        public int CraftId { get; set; }
        public double Value { get; set; }

        /// <summary>
        /// Schlüssel in den Werten einer Formel: "id" oder "id.craftId"
        /// </summary>
        public string Key
        {
            // ValueKindId 12 gives '12.3' with CraftId 3 and '12' with CraftId 0, the keys
            // ArCalcExpression looks up for &12.3 and &12.
            get { return CraftId > 0 ? ValueKindId + "." + CraftId : ValueKindId.ToString(); }
        }

        public string ValueKindName
        {
            get
            {
                // An unknown value kind falls back to its id; the craft name is added only for a
                // positive craft id the broker knows.
                CadValueKindMod valueKind = CadValueKindBroker.GetValueKindById(ValueKindId);
                CadCraftMod craft = CadCraftBroker.GetCraftById(CraftId);
                string name = valueKind == null ? ValueKindId.ToString() : valueKind.Name;
                return CraftId > 0 && craft != null ? name + "." + craft.Name : name;
            }
        }

        public override string SortName { get { return ValueKindName; } }
        /// <summary>
        /// Three decimals in the current culture.
        /// </summary>
        public override string DisplayValue { get { return Value.ToString("F3"); } }
    }

    public class CadObjectAttributeMod : CadObjectValAttrModBase
    {
        public int AttributeId { get; set; }
        public string Value { get; set; }

        public string Attribute
        {
            get
            {
                CadAttributeIdMod attr;
                // An attribute id the broker does not know is shown as the id.
                return CadObjectKindBroker.AttributeIds.TryGetValue(AttributeId, out attr) ? attr.Name : AttributeId.ToString();
            }
        }

        public override string SortName { get { return Attribute; } }
        public override string DisplayValue { get { return Value; } }
    }

    /// <summary>
    /// Formelzeile (Ansatz) eines Werts; eine Zeile mit '+' setzt die vorige fort
    /// </summary>
    public class CadObjectFormulaMod
    {
        public int ValueId { get; set; }
        public string Formula { get; set; }
        public string DocuText { get; set; }
        public double Value { get; set; }

        public string DisplayValue
        {
            get { return Value.ToString("F3"); }
        }
    }

    public class CadObjectCostMod
    {
        public int Id { get; set; }
        public string CostName { get; set; }
        public double Value { get; set; }
        public string Formula { get; set; }
        public bool Auto { get; set; }
    }

    public abstract class CadDataModBase
    {
        public List<CadObjectValueMod> Values { get; } = new List<CadObjectValueMod>();
        public List<CadObjectAttributeMod> Attributes { get; } = new List<CadObjectAttributeMod>();

        /// <summary>
        /// Werte, dann Attribute, jeweils nach Namen sortiert
        /// </summary>
        public List<CadObjectValAttrModBase> GetSortedValuesAndAttributes()
        {
            // Sorting works on copies, so Values and Attributes keep their own order. Values
            // always come before attributes, and each group is compared in the current culture.
            List<CadObjectValAttrModBase> values = new List<CadObjectValAttrModBase>(Values);
            List<CadObjectValAttrModBase> attributes = new List<CadObjectValAttrModBase>(Attributes);
            Comparison<CadObjectValAttrModBase> byName = (a, b) => string.Compare(a.SortName, b.SortName, StringComparison.CurrentCulture);
            values.Sort(byName);
            attributes.Sort(byName);
            values.AddRange(attributes);
            return values;
        }
    }

    public class CadObjectMod : CadDataModBase
    {
        public int Id { get; set; }
        public string CadId { get; set; }
        public int BuildingId { get; set; }
        public int StoreyId { get; set; }
        public int ObjectKindId { get; set; }
        public string DisplayText { get; set; }

        /// <summary>
        /// Formelzeilen, nach Wert und Zeile sortiert
        /// </summary>
        public SortedDictionary<string, CadObjectFormulaMod> Formulas { get; } = new SortedDictionary<string, CadObjectFormulaMod>(StringComparer.Ordinal);

        /// <summary>
        /// Kosten nach Kostenelement
        /// </summary>
        public SortedDictionary<string, CadObjectCostMod> Costs { get; } = new SortedDictionary<string, CadObjectCostMod>(StringComparer.Ordinal);

        /// <summary>
        /// Null when the broker does not know the kind id.
        /// </summary>
        public string ObjectKind
        {
            get
            {
                CadObjectKindMod kind = CadObjectKindBroker.GetObjectKindById(ObjectKindId);
                return kind == null ? null : kind.Name;
            }
        }

        /// <summary>
        /// Zero padding makes ordinal key order follow the value id, then the line number:
        /// FormulaKey(42, 3) gives 0000000042.0003, which sorts before FormulaKey(42, 10).
        /// </summary>
        public static string FormulaKey(int valueId, int lineNo)
        {
            return valueId.ToString("D10", CultureInfo.InvariantCulture) + "." + lineNo.ToString("D4", CultureInfo.InvariantCulture);
        }

        public CadObjectValueMod GetValueByValueId(int valueId)
        {
            // The first value with this id, or null when there is none.
            return Values.Find(v => v.Id == valueId);
        }

        /// <summary>
        /// die Werte für ArCalcExpression.Eval
        /// </summary>
        public Dictionary<string, double> GetValues()
        {
            // Values with the same key are summed, so two values of kind 12 without a craft, 1.5
            // and 2, give '12' = 3.5.
            Dictionary<string, double> vals = new Dictionary<string, double>();
            foreach (CadObjectValueMod value in Values)
            {
                double sum;
                vals.TryGetValue(value.Key, out sum);
                vals[value.Key] = sum + value.Value;
            }
            return vals;
        }

        public CadObjectCostMod GetCadObjectCostByName(string costName)
        {
            CadObjectCostMod cost;
            return Costs.TryGetValue(costName, out cost) ? cost : null;
        }

        /// <summary>
        /// legt die Kosten für das Kostenelement an oder ändert sie, in der Datenbank
        /// </summary>
        public CadObjectCostMod SetCadObjectCost(string costName, double value, string formula, bool auto)
        {
            // A cost name not yet present is first inserted as a placeholder row, and its
            // generated id is read back. The same UPDATE then writes the real fields for new and
            // existing costs alike. Costs holds one entry per name, so a repeated name updates
            // that entry.
            CadObjectCostMod cost = GetCadObjectCostByName(costName);
            if (cost == null)
            {
                cost = new CadObjectCostMod { CostName = costName };
                cost.Id = Convert.ToInt32(DB.Get().Scalar("INSERT INTO cad_object_cost (object_id, cost_name, value, formula, auto) VALUES (@p0, @p1, 0, '', false) RETURNING id", Id, costName));
                Costs.Add(costName, cost);
            }
            cost.Value = value;
            cost.Formula = formula;
            cost.Auto = auto;
            DB.Get().Execute("UPDATE cad_object_cost SET value = @p1, formula = @p2, auto = @p3 WHERE id = @p0", cost.Id, value, formula, auto);
            return cost;
        }

        public void DeleteCadObjectCost(CadObjectCostMod cost)
        {
            // The database row is deleted first, then the entry is removed under its CostName.
            DB.Get().Execute("DELETE FROM cad_object_cost WHERE id = @p0", cost.Id);
            Costs.Remove(cost.CostName);
        }
    }
}
