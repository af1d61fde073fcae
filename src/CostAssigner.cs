/*
 * Assigns cost elements to CAD objects. For every object in the current variant and every cost
 * element, it fetches candidate assignments by object kind. When there are several candidates, the
 * user chooses in CostSelectDlg, and a cancel empties the list. A single remaining candidate is
 * applied. After each object, duplicate costs are removed, and values are recalculated once at the
 * end.
 */
using ArCalcCad;
using ArCalcCost;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ArCalcDotNetDll
{
  public class CostAssigner
  {
    private Point m_location;

    private Point m_assListLocation;

    private Boolean m_showDialog;

    public CostAssigner( Boolean showDialog, Point location)
    {
      m_showDialog = showDialog;
      m_location = location;

      // The int.MinValue coordinates mean no position has been stored yet. The first selection
      // dialog is therefore centered, and later ones reopen where the user last confirmed one.
      m_assListLocation = new System.Drawing.Point(int.MinValue, int.MinValue);

    }

    void ShowAssList( CadObjectMod cadObject, CostElementMod costElement, List<CostAssignMod> assList)
    {
      CostSelectDlg dlg = new CostSelectDlg( assList, cadObject, costElement);

      if ( m_assListLocation.X == int.MinValue)
        dlg.StartPosition = FormStartPosition.CenterScreen;
      else
      {
        dlg.StartPosition = FormStartPosition.Manual;
        dlg.Location = m_assListLocation;
      }

      // Only a confirmed dialog stores its position. Clearing the list on cancel leaves zero
      // candidates, so the single-candidate check below skips the pair.
      if (dlg.ShowDialog() == DialogResult.OK)
          m_assListLocation = dlg.Location;
      else
          assList.Clear();
      dlg.Dispose();
    }

    public void AssignObjects( AssignerDlg dlg)
    {
      foreach( KeyValuePair< Int32, CadObjectMod> ckvp in CadVariantBroker.CadVariant.CadObjects)
      {
        // DoEvents lets a Cancel click be processed while this loop occupies the UI thread. Stop
        // is checked only once per CAD object.
        Application.DoEvents();
        if ( dlg != null && dlg.Stop)
          break;

        CadObjectMod cobj = ckvp.Value;

        if (dlg != null)
        {
            dlg.CadObject = cobj;
            dlg.CostElement = null;
            dlg.RefreshData();
        }

        foreach ( KeyValuePair< String, CostElementMod> ekvp in CostElementBroker.CostElements)
        {
          CostElementMod cost = ekvp.Value;

          if ( dlg != null)
            dlg.CostElement = cost; 

          List< CostAssignMod> assList = ArCalcFunction.GetAssignsByObjKind( cobj, cost);

          if (assList.Count == 0)
            continue;

          // The single-candidate check below runs after this branch, so whatever list the
          // selection dialog leaves decides whether an assignment is made.
          if ( assList.Count > 1)
          {
            if ( dlg != null)
            {
                dlg.RefreshData();
                // Cancel is disabled while the modal selection dialog is open and enabled again
                // afterwards.
                dlg.CancelEnabled = false;
            }
            ShowAssList( cobj, cost, assList);
            if (dlg != null)
                dlg.CancelEnabled = true;
          }

          if (assList.Count == 1)
          {
              if (dlg != null)
                  dlg.RefreshData();

              ArCalcFunction.DoAssignObjKind(assList[0], cobj, cost, false);
          }
        }

        if ( cobj.Costs.Count > 0)
          ArCalcFunction.RemoveDoubleCostObjects( cobj);

			}

			CostElementBroker.CalcValues();
  	}

    /// <summary>
    /// The progress dialog is shown modeless at the given location. Any exception from Focus is
    /// swallowed so that the assignment still runs.
    /// </summary>
    public void Assign()
    {
      AssignerDlg dlg = null;

      if ( m_showDialog)
      {
          dlg = new AssignerDlg();
          dlg.Location = m_location;
          if ( m_showDialog)
          {
              dlg.Show();
              try
              {
                  dlg.Focus();
              }
              catch
              { };
          }
      }

      AssignObjects( dlg);

      if ( dlg != null)
      {
          dlg.Close();
		      dlg.Dispose();
      }
    }
	}
}
