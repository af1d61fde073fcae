/*
 * Lazily creates one shared report provider, using the cost-report type only when Bim2Cost is
 * active without BimConnect. The provider is reinitialized on every GetList call before its list
 * is returned.
 */
using ArCalcCad;
using ArCalcCost;
using Cutil2dll;
using System;
using System.Collections.Generic;

namespace ArCalcDotNetDll
{
  public static class Reports
  {
    private static ArCalcCadReports reports;

    private static void Initialize()
    {
        if (reports == null)
        {
            reports = SystemUtil.IsBim2Cost() && !SystemUtil.IsBimConnect() ? new ArCalcCostReports() : new ArCalcCadReports();
        }

        reports.Initialize();
    }

    public static List<ExcelReport> GetList( Boolean useShortDescription)
    {
        Initialize();
        return reports.GetList( useShortDescription);
    }
  }
}
