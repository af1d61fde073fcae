/*
 * Describes a cost assignment rule, which object kind and value kind feed a cost element with
 * formula, conditions, craft and priority, and reads and writes these rules in the cost_assign
 * table for the current norm. Ids of -1 mark a rule not yet saved or not yet linked to a kind, and
 * InsertCostAssign sets Id from the database. The ObjectKind and ValueKind names are looked up in
 * the brokers on every read, so they are null while those are not loaded or when the id is
 * unknown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DbInterfaceDotNet;

namespace ArCalcCad
{
    /// <summary>
    /// Zuordnungsregel eines Kostenelements
    /// </summary>
    public class CostAssignMod
    {
        /// <summary>
        /// -1 until InsertCostAssign stores the id returned by the database.
        /// </summary>
        public int Id { get; set; } = -1;
        public string CostName { get; set; }
        public int ObjectKindId { get; set; } = -1;
        public int ValueKindId { get; set; } = -1;
        public string Formula { get; set; } = "";
        public string Conditions { get; set; } = "";
        public int CraftId { get; set; }
        public int Prio { get; set; }

        public string ObjectKind
        {
            get
            {
                CadObjectKindMod kind = CadObjectKindBroker.GetObjectKindById(ObjectKindId);
                return kind == null ? null : kind.Name;
            }
        }

        public string ValueKind
        {
            get
            {
                CadValueKindMod valueKind = CadValueKindBroker.GetValueKindById(ValueKindId);
                return valueKind == null ? null : valueKind.Name;
            }
        }
    }

    public static class CostAssignBroker
    {
        /// <summary>
        /// die Regeln der Norm, ohne costName alle
        /// </summary>
        public static List<CostAssignMod> GetCostAssigns(string costName)
        {
            List<CostAssignMod> list = new List<CostAssignMod>();
            // When costName is null the condition is true for every row, so all rules of the norm
            // are returned; the ::text cast gives the null parameter a type.
            foreach (DataRow row in DB.Get().Select("SELECT * FROM cost_assign WHERE norm_id = @p0 AND (@p1::text IS NULL OR cost_name = @p1) ORDER BY id", DB.Get().Norm.Id, costName).Rows)
            {
                list.Add(new CostAssignMod
                {
                    Id = (int)row["id"],
                    CostName = (string)row["cost_name"],
                    ObjectKindId = (int)row["object_kind_id"],
                    ValueKindId = (int)row["value_kind_id"],
                    Formula = (string)row["formula"],
                    Conditions = (string)row["conditions"],
                    CraftId = (int)row["craft_id"],
                    Prio = (int)row["prio"]
                });
            }
            return list;
        }

        public static void InsertCostAssign(CostAssignMod costAssign)
        {
            // Null Conditions is stored as an empty string.
            costAssign.Id = Convert.ToInt32(DB.Get().Scalar("INSERT INTO cost_assign (norm_id, cost_name, object_kind_id, value_kind_id, formula, conditions, craft_id, prio) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7) RETURNING id",
                DB.Get().Norm.Id, costAssign.CostName, costAssign.ObjectKindId, costAssign.ValueKindId, costAssign.Formula, costAssign.Conditions ?? "", costAssign.CraftId, costAssign.Prio));
        }

        public static void UpdateCostAssign(CostAssignMod costAssign)
        {
            // Cost name and norm are not updated; only the rule's content changes.
            DB.Get().Execute("UPDATE cost_assign SET object_kind_id = @p1, value_kind_id = @p2, formula = @p3, conditions = @p4, craft_id = @p5, prio = @p6 WHERE id = @p0",
                costAssign.Id, costAssign.ObjectKindId, costAssign.ValueKindId, costAssign.Formula, costAssign.Conditions ?? "", costAssign.CraftId, costAssign.Prio);
        }

        public static void DeleteCostAssign(CostAssignMod costAssign)
        {
            // Deletes by id only; the in-memory object keeps its Id.
            DB.Get().Execute("DELETE FROM cost_assign WHERE id = @p0", costAssign.Id);
        }
    }
}
