// Stand-in for the maker's library DbInterfaceDotNet: the database layer on PostgreSQL through Npgsql,
// with the project records (table cad_project of src/ArCalc.sql) and the SQL calls that ArCalc's brokers make.
using System;
using System.Collections.Generic;
using System.Data;
using Cutil2dll;
using Npgsql;

namespace DbInterfaceDotNet.Layer
{
  public class DatabaseConnection
  {
    public enum DatabaseType
    {
      PostgreSql
    }
  }
}

namespace DbInterfaceDotNet
{
  public class DB
  {
    private static DB s_db;

    private NpgsqlConnection m_connection;
    internal NpgsqlTransaction m_transaction;

    public static bool Initialized()
    {
      return s_db != null && s_db.m_connection != null;
    }

    public static void Create()
    {
      s_db = new DB();
    }

    public static DB Get()
    {
      return s_db;
    }

    public Norm Norm { get; private set; }

    /// <summary>
    /// verbindet mit der Datenbank und liest die Norm
    /// </summary>
    public void Init(Layer.DatabaseConnection.DatabaseType dbType, string dbConnStr, string dbInfoConnStr, string dbLanguageName, bool maintenanceMode)
    {
      NpgsqlConnection connection = new NpgsqlConnection(dbConnStr);
      connection.Open();
      m_connection = connection;
      DataTable norm = Select("SELECT id, name FROM norm ORDER BY id LIMIT 1");
      if (norm.Rows.Count == 0)
        throw new InvalidOperationException("Keine Norm in der Datenbank");
      Norm = new Norm(Convert.ToInt32(norm.Rows[0]["id"]), (string)norm.Rows[0]["name"]);
    }

    public DataCollectionCadProject NewDataCollectionCadProject()
    {
      return new DataCollectionCadProject();
    }

    public Transaction NewTransaction()
    {
      return new Transaction(this);
    }

    internal NpgsqlConnection Connection
    {
      get { return m_connection; }
    }

    private NpgsqlCommand Command(string sql, object[] args)
    {
      NpgsqlCommand cmd = new NpgsqlCommand(sql, m_connection, m_transaction);
      for (int i = 0; i < args.Length; i++)
        cmd.Parameters.AddWithValue("p" + i, args[i] ?? DBNull.Value);
      return cmd;
    }

    /// <summary>
    /// Abfrage; Parameter heißen @p0, @p1, ...
    /// </summary>
    public DataTable Select(string sql, params object[] args)
    {
      using (NpgsqlCommand cmd = Command(sql, args))
      using (NpgsqlDataReader reader = cmd.ExecuteReader())
      {
        DataTable table = new DataTable();
        table.Load(reader);
        return table;
      }
    }

    public int Execute(string sql, params object[] args)
    {
      using (NpgsqlCommand cmd = Command(sql, args))
        return cmd.ExecuteNonQuery();
    }

    public object Scalar(string sql, params object[] args)
    {
      using (NpgsqlCommand cmd = Command(sql, args))
        return cmd.ExecuteScalar();
    }
  }

  public class Transaction
  {
    private readonly DB m_db;

    internal Transaction(DB db)
    {
      m_db = db;
    }

    public bool Active { get; private set; }

    public void Start()
    {
      m_db.m_transaction = m_db.Connection.BeginTransaction();
      Active = true;
    }

    public void Commit()
    {
      End(true);
    }

    public void Cancel()
    {
      End(false);
    }

    private void End(bool commit)
    {
      NpgsqlTransaction tx = m_db.m_transaction;
      m_db.m_transaction = null;
      Active = false;
      if (commit)
        tx.Commit();
      else
        tx.Rollback();
    }
  }

  public class DataField<T>
  {
    public T Value { get; set; }
  }

  public class DataFieldId : DataField<int>
  {
    public void NewId()
    {
      Value = Convert.ToInt32(DB.Get().Scalar("SELECT nextval('cad_project_id_seq')"));
    }
  }

  public class DataObjectCadProject
  {
    private bool m_stored;

    public DataObjectCadProject(DataCollectionCadProject collection)
    {
      ProjectId = new DataFieldId();
      Number = new DataField<string>();
      Name = new DataField<string>();
      Description = new DataField<string>();
      NormId = collection.NormId;
    }

    internal DataObjectCadProject(DataCollectionCadProject collection, DataRow row)
      : this(collection)
    {
      ProjectId.Value = Convert.ToInt32(row["id"]);
      Number.Value = row["number"] as string;
      Name.Value = row["name"] as string;
      Description.Value = row["description"] as string;
      m_stored = true;
    }

    private int NormId { get; set; }

    public DataFieldId ProjectId { get; private set; }

    public DataField<string> Number { get; private set; }

    public DataField<string> Name { get; private set; }

    public DataField<string> Description { get; private set; }

    public void Save(Transaction ta)
    {
      if (m_stored)
        DB.Get().Execute("UPDATE cad_project SET number = @p1, name = @p2, description = @p3 WHERE id = @p0",
          ProjectId.Value, Number.Value, Name.Value, Description.Value);
      else
        DB.Get().Execute("INSERT INTO cad_project (id, norm_id, number, name, description) VALUES (@p0, @p1, @p2, @p3, @p4)",
          ProjectId.Value, NormId, Number.Value, Name.Value, Description.Value);
      m_stored = true;
    }
  }

  public class DataCollectionCadProject : List<DataObjectCadProject>
  {
    internal int NormId { get; private set; }

    public void SelectByNumber(int normId, string number)
    {
      NormId = normId;
      Clear();
      foreach (DataRow row in DB.Get().Select("SELECT * FROM cad_project WHERE norm_id = @p0 AND number = @p1 ORDER BY id", normId, number).Rows)
        Add(new DataObjectCadProject(this, row));
    }
  }
}
