/*
 * Holds in static memory the lookup tables read from the database: value kinds, crafts, attributes
 * with their predefined values, and object kinds linked to their value kinds and attributes.
 * CadObjectKindBroker.Load fills value kinds, attributes and object kinds in one pass, while
 * CadCraftBroker.Load fills the crafts on its own. Each Load clears its tables first, so a second
 * call replaces the data rather than adding to it. The Get methods only search what has been
 * loaded and return null when nothing matches. Object kinds hold the same CadValueKindMod and
 * CadAttributeIdMod instances as the broker tables, not separate ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DbInterfaceDotNet;

namespace ArCalcCad
{
    /// <summary>
    /// A value kind from the value_kind table; ToString returns the name, so the object shows as
    /// its name wherever it is turned into text.
    /// </summary>
    public class CadValueKindMod
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class PredefinedValue
    {
        public string Name { get; set; }
    }

    public class CadAttributeIdMod
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Keyed by the value text with the default string comparison; Load assigns through the
        /// indexer, so a name repeated for the same attribute keeps a single entry.
        /// </summary>
        public SortedDictionary<string, PredefinedValue> PredefinedValues { get; } = new SortedDictionary<string, PredefinedValue>();

        public override string ToString()
        {
            return Name;
        }
    }

    public class CadObjectKindMod
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Whether the kind belongs to the costs; FilterForCost treats false the same as an unknown
        /// kind.
        /// </summary>
        public bool ForCost { get; set; }
        /// <summary>
        /// Keyed by value kind id; filled by CadObjectKindBroker.Load from the object_kind_value
        /// link rows.
        /// </summary>
        public Dictionary<int, CadValueKindMod> ValueKinds { get; } = new Dictionary<int, CadValueKindMod>();
        /// <summary>
        /// Keyed by attribute id; filled by CadObjectKindBroker.Load from the object_kind_attribute
        /// link rows.
        /// </summary>
        public Dictionary<int, CadAttributeIdMod> AttributeIds { get; } = new Dictionary<int, CadAttributeIdMod>();

        public override string ToString()
        {
            return Name;
        }
    }

    public class CadCraftMod
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public static class CadValueKindBroker
    {
        /// <summary>
        /// Keyed by id; there is no Load here, so the table is filled and cleared by
        /// CadObjectKindBroker.Load.
        /// </summary>
        public static Dictionary<int, CadValueKindMod> ValueKinds { get; } = new Dictionary<int, CadValueKindMod>();

        public static CadValueKindMod GetValueKindById(int id)
        {
            CadValueKindMod valueKind;
            return ValueKinds.TryGetValue(id, out valueKind) ? valueKind : null;
        }

        /// <summary>
        /// Linear search with ordinal, case-insensitive comparison; if two names differ only in
        /// case, the first one met in enumeration order is returned.
        /// </summary>
        public static CadValueKindMod GetValueKindByName(string name)
        {
            foreach (CadValueKindMod valueKind in ValueKinds.Values)
                if (string.Equals(valueKind.Name, name, StringComparison.OrdinalIgnoreCase))
                    return valueKind;
            return null;
        }
    }

    public static class CadCraftBroker
    {
        public static SortedDictionary<int, CadCraftMod> Crafts { get; } = new SortedDictionary<int, CadCraftMod>();

        public static CadCraftMod GetCraftById(int id)
        {
            CadCraftMod craft;
            return Crafts.TryGetValue(id, out craft) ? craft : null;
        }

        public static CadCraftMod GetCraftByName(string name)
        {
            foreach (CadCraftMod craft in Crafts.Values)
                if (string.Equals(craft.Name, name, StringComparison.OrdinalIgnoreCase))
                    return craft;
            return null;
        }

        /// <summary>
        /// Clears first so a reload replaces the table; a repeated id in the result would make Add
        /// throw.
        /// </summary>
        public static void Load()
        {
            Crafts.Clear();
            foreach (DataRow row in DB.Get().Select("SELECT id, name FROM craft").Rows)
                Crafts.Add((int)row["id"], new CadCraftMod { Id = (int)row["id"], Name = (string)row["name"] });
        }
    }

    /// <summary>
    /// Objektarten mit ihren Wertarten und Attributen
    /// </summary>
    public static class CadObjectKindBroker
    {
        /// <summary>
        /// Keyed by name with ordinal, case-insensitive comparison, so two kinds whose names differ
        /// only in case cannot both be stored and Load's Add throws on the second.
        /// </summary>
        public static SortedDictionary<string, CadObjectKindMod> ObjectKinds { get; } = new SortedDictionary<string, CadObjectKindMod>(StringComparer.OrdinalIgnoreCase);

        public static Dictionary<int, CadAttributeIdMod> AttributeIds { get; } = new Dictionary<int, CadAttributeIdMod>();

        public static CadObjectKindMod GetObjectKindByName(string name)
        {
            CadObjectKindMod kind;
            // The null check is needed because a SortedDictionary throws on a null key instead of
            // reporting a miss.
            return name != null && ObjectKinds.TryGetValue(name, out kind) ? kind : null;
        }

        /// <summary>
        /// The table is keyed by name, so a lookup by id scans every kind; FilterForCost and
        /// CostAssignMod.ObjectKind go through this scan.
        /// </summary>
        public static CadObjectKindMod GetObjectKindById(int id)
        {
            foreach (CadObjectKindMod kind in ObjectKinds.Values)
                if (kind.Id == id)
                    return kind;
            return null;
        }

        public static CadAttributeIdMod GetAttributeIdByName(string name)
        {
            foreach (CadAttributeIdMod attr in AttributeIds.Values)
                if (string.Equals(attr.Name, name, StringComparison.OrdinalIgnoreCase))
                    return attr;
            return null;
        }

        /// <summary>
        /// true, wenn die Objektart nicht zu den Kosten gehört (ausgefiltert wird)
        /// </summary>
        public static bool FilterForCost(int id)
        {
            // An id that was never loaded, for example 99, gives kind null and so returns true,
            // i.e. it is filtered out like a kind with ForCost false.
            CadObjectKindMod kind = GetObjectKindById(id);
            return kind == null || !kind.ForCost;
        }

        /// <summary>
        /// Order matters: value kinds and attributes must be in place before predefined values and
        /// link rows, because those index into them and the indexer throws KeyNotFoundException for
        /// an unknown id.
        /// </summary>
        public static void Load()
        {
            ObjectKinds.Clear();
            AttributeIds.Clear();
            // Cleared here because this method is the one that fills the value kind table.
            CadValueKindBroker.ValueKinds.Clear();
            DB db = DB.Get();
            foreach (DataRow row in db.Select("SELECT id, name FROM value_kind").Rows)
                CadValueKindBroker.ValueKinds.Add((int)row["id"], new CadValueKindMod { Id = (int)row["id"], Name = (string)row["name"] });
            foreach (DataRow row in db.Select("SELECT id, name FROM attribute").Rows)
                AttributeIds.Add((int)row["id"], new CadAttributeIdMod { Id = (int)row["id"], Name = (string)row["name"] });
            foreach (DataRow row in db.Select("SELECT attribute_id, name FROM predefined_value").Rows)
                AttributeIds[(int)row["attribute_id"]].PredefinedValues[(string)row["name"]] = new PredefinedValue { Name = (string)row["name"] };

            // Temporary index by id, needed because ObjectKinds is keyed by name while the link
            // rows carry ids.
            Dictionary<int, CadObjectKindMod> byId = new Dictionary<int, CadObjectKindMod>();
            foreach (DataRow row in db.Select("SELECT id, name, for_cost FROM object_kind").Rows)
            {
                CadObjectKindMod kind = new CadObjectKindMod { Id = (int)row["id"], Name = (string)row["name"], ForCost = (bool)row["for_cost"] };
                ObjectKinds.Add(kind.Name, kind);
                byId.Add(kind.Id, kind);
            }
            // A repeated pair of object kind and value kind would make Add throw; the same holds
            // for the attribute links below.
            foreach (DataRow row in db.Select("SELECT object_kind_id, value_kind_id FROM object_kind_value").Rows)
                byId[(int)row["object_kind_id"]].ValueKinds.Add((int)row["value_kind_id"], CadValueKindBroker.ValueKinds[(int)row["value_kind_id"]]);
            foreach (DataRow row in db.Select("SELECT object_kind_id, attribute_id FROM object_kind_attribute").Rows)
                byId[(int)row["object_kind_id"]].AttributeIds.Add((int)row["attribute_id"], AttributeIds[(int)row["attribute_id"]]);
        }
    }
}
