/*
 * Serves as the entry point through which the CAD host drives the cost-calculation UI. The
 * constructor builds the shared static DetailContainer and ListContainer. InitDB sets up the
 * database once and then hands DetailContainer to ListContainer. UpdateObjects turns the host's
 * change list into insert, refresh or delete steps on CadVariantBroker and the containers, then
 * redraws the view once. Many other public methods forward directly to ListContainer. The
 * remaining ones look up or save projects by number, expose window handles for embedding, and
 * accept drag data only when its TypeInfo is "ArCalc".
 */
using ArCalcCad;
using ArCalcCost;
using arDotNet.Provider.Cad;
using CutilDotNet.Clipboard;
using CutilDotNet.Util;
using DbInterfaceDotNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using utilUIDotNet.Util;
using Cutil2dll;

namespace ArCalcDotNetDll
{
  public class ArCalcMain
  {
    /// <summary>
    /// Guards InitDB so that database setup and ListContainer.InitDB run once per instance. It is
    /// set back to false on failure so that a later call tries again.
    /// </summary>
    private Boolean InitializedDb { get; set; }

    /// <summary>
    /// Static, so every ArCalcMain instance shares one container; each constructor call replaces
    /// it.
    /// </summary>
    internal static ListContainer ListContainer { get; private set; }

    internal static DetailContainer DetailContainer { get; private set; }

    public ArCalcMain()
    {
      // special handling..override CurrentUICulture, to make sure that
      // electrocontrol.dll resources can be found.
      // PLEASE do NOT remove anything, even if you don't know why !!
      // issue with XPStyle.Translations, cannot find Ressources from dll controls.

      Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

      // If DetailContainer construction throws, ListContainer is not reassigned either, so both
      // keep their earlier values (null on first use) and later calls through them will fail.
      try
      {
        InitializedDb = false;

        // Created before ListContainer because InitDB later passes this instance into
        // ListContainer.InitDB.
        DetailContainer = new DetailContainer();
        ListContainer = new ListContainer();
      }
      catch (Exception ex)
      {
        MessageControl.ShowError(ex.ToString(), string.Empty);
      }
    }

    /// <summary>
    /// Returns whether initialization has succeeded. A database that DB already reports as
    /// initialized is reused as is, and the connection arguments are then ignored. Any exception is
    /// logged and turned into a false result instead of being rethrown.
    /// </summary>
    public Boolean InitDB(DbInterfaceDotNet.Layer.DatabaseConnection.DatabaseType dbType, String dbConnStr, String dbInfoConnStr, String dbLanguageName, Boolean maintenanceMode)
    {
      try
      {
        if ( InitializedDb == false)
        {
          if (DB.Initialized() == false)
          {
            // DB.Create must come before DB.Get() so that Get has an instance to return and Init
            // can configure it.
            DB.Create();
            DB.Get().Init(dbType, dbConnStr, dbInfoConnStr, dbLanguageName, maintenanceMode);
          }

          // Runs only after the database is ready, because ListContainer loads its data through
          // it.
          ListContainer.InitDB( DetailContainer);
          InitializedDb = true;
        }
      }
      catch ( Exception ex)
      {
        ExceptionHandler.Log(ex);

        InitializedDb = false;
      }
      return InitializedDb;
    }

    /// <summary>
    /// Datenübertragung
    /// </summary>
    /// <param name="cadid"></param>
    public void FreeObject( string cadid)
    {
      InsertObject( cadid);
    }

    /// <summary>
    /// neues CadObject in Datenbank anlegen.
    /// falls bereits vorhanden, wird aktuelles Objekt geholt
    /// </summary>
    /// <param name="cadid"></param>
    private void InsertObject(string cadid)
		{
      // An existing object for the CAD id is reused, so a repeated insert does not create a second
      // record. If neither lookup nor creation yields an object, the project is reloaded only when
      // a variant is loaded and reports the id as already in the database; otherwise the call does
      // nothing.
      CadObjectMod obj = CadVariantBroker.GetObjectByCADId( cadid);

			if ( obj == null)
        obj = CadVariantBroker.NewCadObject(cadid);
						
			if ( obj != null)
        ListContainer.InsertCadObject( obj);
      else
      {
        if ( CadVariantBroker.CadVariant != null && CadVariantBroker.CadVariant.IsObjectInDatabase( cadid, true))
          ListContainer.ReloadProject();
      }
		}
    /// <summary>
    /// Datenmanipulation
    /// </summary>
    /// <param name="cadid"></param>
    private void DeleteObject( string cadid)
    {
      // An unknown CAD id is ignored. The containers clear their records while the object still
      // exists, and the broker removes it only afterwards.
      CadObjectMod obj = CadVariantBroker.GetObjectByCADId(cadid);

      if ( obj != null)
      {
        // delete all assigned records
        ListContainer.DeleteCadObject( obj);
        DetailContainer.DeleteCadObject( obj);

        // after all is done, delete this record
        CadVariantBroker.DelCadObject( obj);
      }
    }

    /// <summary>
    /// A changed storey or a changed object kind is handled as a full delete and re-insert so that
    /// all dependent records are rebuilt. Any other change updates the list entry in place. An id
    /// that is not yet known is simply inserted.
    /// </summary>
    private void RefreshObject( string cadid)
    {
      CadObjectMod obj = CadVariantBroker.GetObjectByCADId( cadid);
      if ( obj != null)
      {
        Int32 storeyid = CadVariantBroker.GetStoreyOfObject( cadid);
        if ( storeyid != obj.StoreyId)
        {
          DeleteObject( cadid);
          InsertObject( cadid);
        }
        else
        {
          if ( CadVariantBroker.HasObjectKindChanged( obj))
          {
            DeleteObject( cadid);
            InsertObject( cadid);
          }
          else
          {
            ListContainer.UpdateCadObject( obj);
          }
        }
      }
      else
      {
        InsertObject( cadid);
      }
    }

    /// <summary>
    /// args:
    ///   NEW...neues CadObject
    ///   MOD...bestehendes Objekt verändert
    ///   DEL...bestehendes Objekt gelöscht
    /// dabei können mehrere Objekte angegeben werden (mit Leerzeichen getrennt)
    /// </summary>
    /// <param name="args"></param>
    public void UpdateObjects(string args)
    {
      // Each token is a three-letter operation followed directly by the CAD id. For example, "
      // NEW12 DEL7 " is trimmed and split into "NEW12", which inserts id "12", and "DEL7", which
      // deletes id "7". Empty tokens from double spaces, bare "NEW", and unknown prefixes are
      // skipped. The prefix comparison is case-sensitive.
      String[] arglist = args.Trim().Split(' ');

      foreach ( string arg in arglist)
      {
        if ( arg.Length > 3)
        {
          String opStr = arg.Substring( 0, 3);
          String cadId = arg.Substring( 3);

          if ( opStr == "NEW")
            InsertObject( cadId);
          else if ( opStr == "MOD")
            RefreshObject( cadId);
          else if ( opStr == "DEL")
            DeleteObject( cadId);
        }
      }
      // The view is redrawn once after the whole batch, even when no token matched.
      ListContainer.RefreshViewAfterUpdateCadObjects();
    }
    #region funktionen
    public List<String> GetSelectedObjs()
    {
        return ListContainer.GetSelectedObjs();
    }

    public void ShowUnknownMatDlg(Boolean refreshData)
    {
        ListContainer.ShowUnknownMatDlg(refreshData);
    }

    /// <summary>
    /// ordnet im aktuellen CAD-Projekt die 
    /// Zuordnungen auf Kostenebene zu
    /// </summary>
    public void AssignCadObjects()
    {
        // Automatic assignment runs first, and prices are adjusted afterwards on the result.
        ListContainer.AssignCadObjects(true);
		    ListContainer.AdjustPreise();
    }

    /// <summary>
    /// führt die manuelle Zuordnungen auf Kostenebene
    /// für ausgewählte CAD-Objekte aus
    /// </summary>
    public void ManualCadObjects()
    {
        ListContainer.ManualCadObjects();
    }

    public void ManageVarianten()
    {
        ListContainer.ManageVarianten();
    }

    public void NewCostAssign()
    {
        ListContainer.NewCostAssign();
    }

    public void DelCostAssign()
    {
        ListContainer.DelCostAssign();
    }

    public void ModCostAssign()
    {
        ListContainer.ModCostAssign();
    }

    public void DelAllAssign()
    {
        ListContainer.DelAllAssign();
    }

    public void NewDetailElement()
    {
        ListContainer.NewDetailElement();
    }

    public void EditDetailElement()
    {
        ListContainer.EditDetailElement();
    }

    public void DelDetailElement()
    {
        ListContainer.DelDetailElement();
    }

    public void NewEAGruppe()
    {
        ListContainer.NewEAGruppe();
    }

    public void EditEAGruppe()
    {
        ListContainer.EditEAGruppe();
    }

    public void DelEAGruppe()
    {
        ListContainer.DelEAGruppe();
    }

    public void NewTeilelement()
    {
        ListContainer.NewTeilelement();
    }

    public void EditTeilelement()
    {
        ListContainer.EditTeilelement();
    }

    public void DelTeilelement()
    {
        ListContainer.DelTeilelement();
    }

    public void ShowAllEkp()
    {
        ListContainer.ShowAllEkp();
    }
    /// <summary>
    /// anzeige aller kostenelemente mit zuordnung
    /// </summary>
    public void ShowEkpWithAssign()
    {
        ListContainer.ShowEkpWithAssign();
    }

    public void NotInDB()
    {
        ListContainer.NotInDB();
    }

    public void NotAssigned()
    {
        ListContainer.NotAssigned();
    }

    public void Assigned()
    {
        ListContainer.Assigned();
    }

    public void Print()
    {
        ListContainer.Print();
    }

    public void CadObjMode()
    {
		    ListContainer.CadObjMode();
    }

    public void EkgBaumAnsicht()
    {
		    ListContainer.EkgBaumAnsicht();
    }

    public void FollowObject()
    {
		    ListContainer.FollowObject();
    }

    public void Projekt()
    {
		    ListContainer.Projekt();
    }

		public void ObjNotAssigned()
		{
			ListContainer.ObjNotAssigned();
		}

    public void ShowAllObj()
    {
        ListContainer.ShowAllObj();
    }

    public void NurMitBetrag()
    {
        ListContainer.NurMitBetrag();
    }

    public void SaveRefPreise()
    {
        ListContainer.SaveRefPreise();
    }

    public void FillRefPreise()
    {
        ListContainer.FillRefPreise();
    }

    public void NurSelCadObjs()
    {
        ListContainer.NurSelCadObjs();
    }

    public void Texte()
    {
        ListContainer.Texte();
    }

    public void OnLoadDrawing()
    {
        ListContainer.OnLoadDrawing();
    }

    public void OnEndCad()
    {
      // Calls the three shutdown routines in this order. Neither container is touched.
      ArCalcWin32.UnloadEKP();
      Bauad.ReleaseBauad();
      Bauad.CloseBauad();
    }

    public void SelectProject(String projectname, String filename, Boolean isOnLoadDrawing)
    {
		    Cursor.Current = Cursors.WaitCursor;

        ListContainer.SelectProject(projectname, filename, isOnLoadDrawing);

        Cursor.Current = Cursors.Default;
    }

    public void SelectCadObjectList( List<string> cadDbKeyList)
    {
        ListContainer.SelectCadObjectList( cadDbKeyList);
    }

    public void SelectCadObject(string cadDbKey, int shift)
        {
        // ListContainer expects a short, so shift is narrowed by a cast.
        ListContainer.SelectCadObject( cadDbKey, (short)shift);
        }

    #endregion

    /// <summary>
    /// Static, so it can run without an ArCalcMain instance. The report list is requested with the
    /// short-description flag set to whether BimConnect is active.
    /// </summary>
    public static void GenerateSynonymReport()
    {
      // Takes the first valid report with id "Synonyme". When there is none, nothing is generated
      // and no error is raised.
      ExcelReport report = Reports.GetList( SystemUtil.IsBimConnect()).FirstOrDefault( r => r.Valid && r.ReportId == "Synonyme");

	    if ( report != null)
          report.CreateExcel( string.Empty, null, false);
    }

    public void ShowPropertyPage()
    {
        DetailContainer.ShowPropertyPage();
    }

    #region Testfunktion

    public void TestFunction()
    {
    }
    #endregion

    #region externe Aufrufe

    /// <summary>
    /// The search is scoped to the current norm of DB. The method returns null when no project has
    /// the number, the name when exactly one matches, and throws when the number is ambiguous.
    /// </summary>
    public String GetNameOfProject(String number)
    {
        String projName = null;

      DataCollectionCadProject projects = DB.Get().NewDataCollectionCadProject();

      projects.SelectByNumber(DB.Get().Norm.Id, number);

        if ( projects.Count == 1)
        {
			projName = projects[0].Name.Value;
		}
        else if ( projects.Count > 1)
        {
			throw new ApplicationException("Nummer ist nicht eindeutig!");
				}
        return projName;
    }

    /// <summary>
    /// Inserts or updates a project by number: no match creates a project with a new id, one match
    /// is overwritten, and several matches throw before anything is written. The returned value is
    /// the project id in both cases.
    /// </summary>
    public Int32 UpdateProject(String number, String name, String description)
    {
      DataObjectCadProject project;

      DataCollectionCadProject projects = DB.Get().NewDataCollectionCadProject();

      projects.SelectByNumber(DB.Get().Norm.Id, number);

      if ( projects.Count == 0)
      {
        project = new DataObjectCadProject( projects);
        project.ProjectId.NewId();
      }
      else
      {
        if ( projects.Count != 1)
        {
          throw new ApplicationException("Nummer ist nicht eindeutig!");
        }
        project = projects[0];
      }

      // Number, name and description are saved together in one transaction.
      Transaction ta = DB.Get().NewTransaction();

      try
      {
        ta.Start();
        project.Number.Value = number;
        project.Name.Value = name;
        project.Description.Value = description;
        project.Save( ta);
        ta.Commit();
      }
      catch ( Exception)
      {
        // Cancel is called only while the transaction is still active, because the exception may
        // come from Start or from Commit. The exception is always rethrown to the caller.
        if ( ta.Active)
          ta.Cancel();
        throw;
      }

      return project.ProjectId.Value;
      }

    public IntPtr GetListContainerHandle()
    {
      // Reading Handle forces the window handle to be created if it does not exist yet, so the
      // host can embed the control.
      return ListContainer.Handle;
    }

    public IntPtr GetDetailContainerHandle()
    {
      return DetailContainer.Handle;
    }

    public void ShowListContainer()
    {
      ListContainer.Visible = true;
      ListContainer.Dock = DockStyle.Fill;
      // ResumeLayout is called after setting Dock so that the fill docking is laid out right away.
      ListContainer.ResumeLayout();
    }

    public void ShowDetailContainer()
    {
      DetailContainer.Visible = true;
      DetailContainer.Dock = DockStyle.Fill;
      DetailContainer.ResumeLayout();

      // Called only after DetailContainer is visible and docked.
      ListContainer.SetPropertyFormParent();
    }

		/// <summary>
		/// Accepts only ArCalc data and then proposes a move. For any other data, effect is left
		/// unchanged and the result is false.
		/// </summary>
		public Boolean HandleDragEnter(int x, int y, ClipboardData data, ref DragDropEffects effect)
		{
			if (data.TypeInfo == "ArCalc") 
			{
				effect = DragDropEffects.Move;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Applies the same rule as HandleDragEnter, so the cursor stays consistent while dragging.
		/// </summary>
		public Boolean HandleDragOver(int x, int y, ClipboardData data, ref DragDropEffects effect)
		{
			if (data.TypeInfo == "ArCalc") 
			{
				effect = DragDropEffects.Move;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Reads the "Value1" string parameter as a file name and passes it with the target keys to
		/// ListContainer. ArCalc data is reported as handled even when that parameter is missing.
		/// </summary>
		public Boolean HandleDragDrop(int x, int y, ClipboardData data, List< String> cadDbKeyList)
		{
			if (data.TypeInfo == "ArCalc") 
			{
				ClipboardDataParamString par = data.GetStringParamByName("Value1");
				if (par != null) 
				{
					String filename = par.Value;
					ListContainer.DoDragDrop( filename, cadDbKeyList);
				}
				return true;
			}
			return false;
		}

		#endregion
	}
}
