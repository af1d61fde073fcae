using System;
using System.Collections.Generic;
using ArCalcCad;

namespace ArCalcCost
{
    /// <summary>
    /// Zuordnung der CAD-Objekte zu den Kostenelementen nach den Regeln
    /// </summary>
    public static class ArCalcFunction
    {
        /// <summary>
        /// die Attribute des Objekts; ein Synonym zählt als sein Oberbegriff
        /// </summary>
        public static Dictionary<int, string> GetAttributes(CadObjectMod cadObject)
        {
            Dictionary<int, string> atts = new Dictionary<int, string>();
            foreach (CadObjectAttributeMod attr in cadObject.Attributes)
            {
                CadSubstValueMod group = CadSubstValueBroker.GetOberbegriff(attr.Value ?? "", attr.AttributeId);
                atts[attr.AttributeId] = group == null ? attr.Value : group.Value;
            }
            return atts;
        }

        /// <summary>
        /// die Regeln des Elements für die Objektart des Objekts, deren Bedingung gilt, nur die der höchsten Priorität
        /// </summary>
        public static List<CostAssignMod> GetAssignsByObjKind(CadObjectMod cadObject, CostElementMod costElement)
        {
            List<CostAssignMod> assigns = new List<CostAssignMod>();
            Dictionary<int, string> atts = GetAttributes(cadObject);
            Dictionary<string, double> vals = cadObject.GetValues();
            ArCalcExpression expr = new ArCalcExpression();
            foreach (CostAssignMod costAssign in costElement.SortedCostAssigns.Values)
            {
                bool holds;
                if (costAssign.ObjectKindId != cadObject.ObjectKindId || expr.Eval(costAssign.Conditions, atts, vals, out holds) != 0 || !holds)
                    continue;
                if (assigns.Count > 0 && costAssign.Prio > assigns[0].Prio)
                    assigns.Clear();
                if (assigns.Count == 0 || costAssign.Prio == assigns[0].Prio)
                    assigns.Add(costAssign);
            }
            return assigns;
        }

        /// <summary>
        /// ordnet das Objekt dem Element zu: Menge aus der Formel der Regel, ohne Regel 1 (Stück)
        /// </summary>
        public static bool DoAssignObjKind(CostAssignMod costAssign, CadObjectMod cadObject, CostElementMod costElement, bool manual)
        {
            double value = 1;
            string formula = "";
            if (costAssign != null)
            {
                formula = costAssign.Formula;
                if (new ArCalcExpression().Eval(formula, cadObject.GetValues(), out value) != 0)
                    return false;
            }
            cadObject.SetCadObjectCost(costElement.Name, value, formula, !manual);
            costElement.CadObjects[cadObject.Id] = cadObject;
            return true;
        }

        /// <summary>
        /// ist das Objekt einem Element und einem darunter zugeordnet, geht die Zuordnung zum oberen
        /// </summary>
        public static void RemoveDoubleCostObjects(CadObjectMod cadObject)
        {
            List<CadObjectCostMod> costs = new List<CadObjectCostMod>(cadObject.Costs.Values);
            foreach (CadObjectCostMod upper in costs)
            {
                if (!costs.Exists(lower => lower.CostName.Length > upper.CostName.Length && lower.CostName.StartsWith(upper.CostName, StringComparison.Ordinal)))
                    continue;
                cadObject.DeleteCadObjectCost(upper);
                CostElementMod costElement = CostElementBroker.GetCostElementByName(upper.CostName);
                if (costElement != null)
                    costElement.RemoveCadObject(cadObject);
            }
        }

        /// <summary>
        /// rechnet die Kosten des Objekts mit seinen neuen Werten nach
        /// </summary>
        public static void RecalcCosts(CadObjectMod cadObject)
        {
            Dictionary<string, double> vals = cadObject.GetValues();
            foreach (CadObjectCostMod cost in new List<CadObjectCostMod>(cadObject.Costs.Values))
            {
                double value;
                if (!string.IsNullOrEmpty(cost.Formula) && new ArCalcExpression().Eval(cost.Formula, vals, out value) == 0)
                    cadObject.SetCadObjectCost(cost.CostName, value, cost.Formula, cost.Auto);
            }
        }
    }
}
