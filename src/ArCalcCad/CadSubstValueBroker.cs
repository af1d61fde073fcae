/*
 * Keeps in memory the generic terms of attribute values for the current norm, each with its
 * synonyms, and writes every create, rename and delete straight into the subst_value table. Load
 * reads all rows of the norm, puts rows without a parent at the top level and attaches the others
 * to their parent afterwards. Lookups search the top level by attribute id and text, ignoring
 * case, and GetOberbegriff then falls back to each term's synonyms. Synonyms can be reached only
 * through their term's Subst, not through SubstValues.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DbInterfaceDotNet;

namespace ArCalcCad
{
    /// <summary>
    /// Oberbegriff eines Attributwerts (z.B. Material) mit seinen Synonymen, oder ein Synonym
    /// </summary>
    public class CadSubstValueMod
    {
        /// <summary>
        /// Orders by Value using the current culture and ignoring case.
        /// </summary>
        public class ValueComparer : IComparer<CadSubstValueMod>
        {
            public int Compare(CadSubstValueMod x, CadSubstValueMod y)
            {
                return string.Compare(x.Value, y.Value, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        public int Id { get; set; }
        public int AttrId { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// -1 marks a generic term; a synonym holds the id of its term.
        /// </summary>
        public int ParentId { get; set; }

        /// <summary>
        /// Synonyms keyed by id; Load attaches synonyms only to top-level entries, so this stays
        /// empty on a synonym.
        /// </summary>
        public Dictionary<int, CadSubstValueMod> Subst { get; } = new Dictionary<int, CadSubstValueMod>();

        public CadSubstValueMod GetSynonymByDesc(string desc)
        {
            foreach (CadSubstValueMod syn in Subst.Values)
                if (string.Equals(syn.Value, desc, StringComparison.OrdinalIgnoreCase))
                    return syn;
            return null;
        }
    }

    public static class CadSubstValueBroker
    {
        /// <summary>
        /// die Oberbegriffe der Norm
        /// </summary>
        public static Dictionary<int, CadSubstValueMod> SubstValues { get; } = new Dictionary<int, CadSubstValueMod>();

        public static void Load()
        {
            SubstValues.Clear();
            List<CadSubstValueMod> synonyms = new List<CadSubstValueMod>();
            // Synonyms are first gathered in a list so they are attached only after every term
            // exists; a synonym row read before its parent would otherwise find no parent.
            foreach (DataRow row in DB.Get().Select("SELECT id, attribute_id, value, parent_id FROM subst_value WHERE norm_id = @p0 ORDER BY id", DB.Get().Norm.Id).Rows)
            {
                // A database null in parent_id is not an int and becomes -1.
                CadSubstValueMod csv = new CadSubstValueMod { Id = (int)row["id"], AttrId = (int)row["attribute_id"], Value = (string)row["value"], ParentId = row["parent_id"] is int ? (int)row["parent_id"] : -1 };
                if (csv.ParentId < 0)
                    SubstValues.Add(csv.Id, csv);
                else
                    synonyms.Add(csv);
            }
            // The parent must be a top-level term of the same norm; if it is missing, for example
            // when it is itself a synonym, the indexer throws KeyNotFoundException.
            foreach (CadSubstValueMod syn in synonyms)
                SubstValues[syn.ParentId].Subst.Add(syn.Id, syn);
        }

        public static CadSubstValueMod GetSubstValueById(int id)
        {
            CadSubstValueMod csv;
            return SubstValues.TryGetValue(id, out csv) ? csv : null;
        }

        /// <summary>
        /// Returns the first match; synonyms are not searched here.
        /// </summary>
        public static CadSubstValueMod GetSubstValueByDescAndAttrId(string desc, int attrId)
        {
            foreach (CadSubstValueMod csv in SubstValues.Values)
                if (csv.AttrId == attrId && string.Equals(csv.Value, desc, StringComparison.OrdinalIgnoreCase))
                    return csv;
            return null;
        }

        /// <summary>
        /// der Oberbegriff eines Werts, der selbst Oberbegriff oder ein Synonym ist; sonst null
        /// </summary>
        public static CadSubstValueMod GetOberbegriff(string value, int attrId)
        {
            // Example: with term A and synonym B under the same attribute, looking up "b" misses
            // in this first step and then returns A from the synonym loop below.
            CadSubstValueMod csv = GetSubstValueByDescAndAttrId(value, attrId);
            if (csv != null)
                return csv;
            foreach (CadSubstValueMod group in SubstValues.Values)
                if (group.AttrId == attrId && group.GetSynonymByDesc(value) != null)
                    return group;
            return null;
        }

        public static CadSubstValueMod CreateSubstValue(string value, int attrId, bool isSynonym, int parentId)
        {
            // Id is filled in from the id returned by the insert.
            CadSubstValueMod csv = new CadSubstValueMod { AttrId = attrId, Value = value, ParentId = isSynonym ? parentId : -1 };
            // A generic term stores null as parent; the cast to object lets both branches of the
            // conditional have one type.
            csv.Id = Convert.ToInt32(DB.Get().Scalar("INSERT INTO subst_value (norm_id, attribute_id, value, parent_id) VALUES (@p0, @p1, @p2, @p3) RETURNING id",
                DB.Get().Norm.Id, attrId, value, isSynonym ? (object)parentId : null));
            // The database row is written first; for a synonym, parentId must be a loaded
            // top-level term or the indexer throws after the insert.
            if (isSynonym)
                SubstValues[parentId].Subst.Add(csv.Id, csv);
            else
                SubstValues.Add(csv.Id, csv);
            return csv;
        }

        public static void WriteToDB(CadSubstValueMod csv)
        {
            // Writes only the value text; attribute and parent stay as stored.
            DB.Get().Execute("UPDATE subst_value SET value = @p1 WHERE id = @p0", csv.Id, csv.Value);
        }

        public static void DeleteSynonym(CadSubstValueMod csv, CadSubstValueMod syn)
        {
            // Removes the row, then the synonym from its term's Subst.
            DB.Get().Execute("DELETE FROM subst_value WHERE id = @p0", syn.Id);
            csv.Subst.Remove(syn.Id);
        }

        public static void Delete(CadSubstValueMod csv)
        {
            // Removes the entry only from the top-level table, so this is meant for terms;
            // synonyms are removed with DeleteSynonym.
            DB.Get().Execute("DELETE FROM subst_value WHERE id = @p0", csv.Id);
            SubstValues.Remove(csv.Id);
        }
    }
}
