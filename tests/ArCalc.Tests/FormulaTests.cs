/*
 * Tests for ArCalcExpression and for ArCalcFunction.GetAssignsByObjKind. They cover converting
 * formulas between display form and database form, evaluating numeric formulas and boolean
 * conditions, and picking cost rules for a CAD object. Eval and Condition always pass the same
 * values, so every result can be traced by hand: &1 is 8, &1.1 is 3, attribute $1 is "Beton" and
 * $2 is "9.5". Tests that need stored data call TestEnv.Start first, which rebuilds the database
 * and starts ArCalc.
 */
using System.Collections.Generic;
using System.Linq;
using ArCalcCad;
using ArCalcCost;
using Xunit;

namespace ArCalc.Tests
{
  public class FormulaTests
  {
    /// <summary>
    /// Looked up again on each access, so it reflects whatever the broker holds after the last
    /// Load.
    /// </summary>
    private static CadObjectKindMod Wand
    {
      get { return CadObjectKindBroker.GetObjectKindByName("Wand"); }
    }

    /// <summary>
    /// Returns 0 on success, otherwise one of the ERR_ codes. Keys "1" and "1.1" are referenced as
    /// &amp;1 and &amp;1.1; for example "2 + 3 * 4 - -&amp;1 / 2" is 2 + 12 - (-8 / 2) = 18.
    /// </summary>
    private static int Eval(string formula, out double result)
    {
      return new ArCalcExpression().Eval(formula, new Dictionary<string, double> { { "1", 8 }, { "1.1", 3 } }, out result);
    }

    /// <summary>
    /// Yields null when Eval returns a nonzero code, so a test can tell an evaluation error from a
    /// condition that is false.
    /// </summary>
    private static bool? Condition(string condition)
    {
      bool result;
      Dictionary<int, string> atts = new Dictionary<int, string> { { 1, "Beton" }, { 2, "9.5" } };
      return new ArCalcExpression().Eval(condition, atts, new Dictionary<string, double> { { "1", 8 } }, out result) == 0 ? result : (bool?)null;
    }

    [Fact]
    public void DisplayAndDatabaseFormConvertBothWays()
    {
      TestEnv.Start();
      // Adds value kind 6 to object kind 1 and reloads the kinds, so 'Fläche netto' can be
      // resolved; its name contains a space, which is why it is written in single quotes.
      TestEnv.Scalar("INSERT INTO value_kind VALUES (6, 'Fläche netto'); INSERT INTO object_kind_value VALUES (1, 6)");
      CadObjectKindBroker.Load();

      // Names match regardless of case ("fläche" becomes &1), the suffix ".Maurer" becomes ".1",
      // and the output separates every token by one space; converting back gives the canonical
      // spelling "Fläche".
      string db = ArCalcExpression.StringToDBFormel("(fläche + 'Fläche netto') * 2 - Fläche.Maurer / 4", Wand);
      Assert.Equal("( &1 + &6 ) * 2 - &1.1 / 4", db);
      Assert.Equal("( Fläche + 'Fläche netto' ) * 2 - Fläche.Maurer / 4", ArCalcExpression.DBFormelToString(db));

      // Attributes become $n and values become &n, keywords are upper-cased, and double-quoted
      // strings pass through unchanged, spaces included; input of only whitespace gives "" rather
      // than null.
      db = ArCalcExpression.StringToDBFormel("Material ?* \"Be ton\" and not Lage <> \"innen\" OR Dicke >= 0.2", Wand);
      Assert.Equal("$1 ?* \"Be ton\" AND NOT $3 <> \"innen\" OR &5 >= 0.2", db);
      Assert.Equal("Material ?* \"Be ton\" AND NOT Lage <> \"innen\" OR Dicke >= 0.2", ArCalcExpression.DBFormelToString(db));
      Assert.Equal("", ArCalcExpression.StringToDBFormel("  ", Wand));

      // True for a space, for a keyword in any case ("And") and for a leading digit; false for a
      // plain name with an umlaut.
      Assert.True(ArCalcExpression.ContainsSpecialChar("Fläche netto"));
      Assert.True(ArCalcExpression.ContainsSpecialChar("And"));
      Assert.True(ArCalcExpression.ContainsSpecialChar("2D"));
      Assert.False(ArCalcExpression.ContainsSpecialChar("Fläche"));
    }

    [Fact]
    public void StringToDBFormelRefusesSyntaxErrorsAndUnknownNames()
    {
      TestEnv.Start();
      // Dangling operator, unclosed parenthesis, two operands in a row, unterminated quotes, an
      // unknown character, a name that is not a value of Wand, an unknown suffix, a suffix on an
      // attribute (Lage is $3) and a leading keyword must each give null rather than throw.
      foreach (string wrong in new[] { "Fläche *", "(Fläche", "Fläche Länge", "\"offen", "'offen", "Fläche # 2", "Anzahl", "Fläche.Gipser", "Lage.Maurer", "AND Fläche" })
        Assert.Null(ArCalcExpression.StringToDBFormel(wrong, Wand));
      Assert.Null(ArCalcExpression.StringToDBFormel("Fläche", null));
    }

    [Fact]
    public void EvalComputesFormulas()
    {
      double result;
      Assert.Equal(0, Eval("2 + 3 * 4 - -&1 / 2", out result));
      Assert.Equal(18, result);
      // (2 + 3) * .5 = 2.5, which also shows that a number may start with its decimal point.
      Assert.Equal(0, Eval("(2 + &1.1) * .5", out result));
      Assert.Equal(2.5, result);
      Assert.Equal(ArCalcExpression.ERR_UNKNOWN, Eval("&2 * 2", out result));
      Assert.Equal(ArCalcExpression.ERR_TYPE, Eval("\"a\" + 1", out result));
      // Division by zero and a comparison used as a numeric formula are both reported as ERR_TYPE,
      // not as syntax errors.
      Assert.Equal(ArCalcExpression.ERR_TYPE, Eval("1 / 0", out result));
      Assert.Equal(ArCalcExpression.ERR_TYPE, Eval("&1 > 2", out result));
      Assert.Equal(ArCalcExpression.ERR_SYNTAX, Eval("", out result));
      Assert.Equal(ArCalcExpression.ERR_SYNTAX, Eval("2 3", out result));
      // Eval resolves only database references, so a display name is reported as unknown.
      Assert.Equal(ArCalcExpression.ERR_UNKNOWN, Eval("Fläche", out result));
    }

    [Fact]
    public void EvalChecksConditions()
    {
      // An empty condition counts as true.
      Assert.True(Condition(""));
      // All three pattern operators accept "Beton" even when the pattern's case differs, and ?!
      // rejects a substring that "Beton" does contain.
      Assert.True(Condition("$1 ?* \"bet\" AND $1 *? \"TON\" AND $1 ? \"eto\""));
      Assert.False(Condition("$1 ?! \"eto\""));
      // False only if "9.5" is compared as a number: as strings, "9.5" > "10" would hold.
      Assert.False(Condition("$2 > 10"));
      // Two strings are compared as text: 'e' follows 'a', so "Beton" > "Backstein".
      Assert.True(Condition("$1 > \"Backstein\""));
      Assert.True(Condition("NOT &1 < 1 AND (&1 = 8 OR &1 <> 8)"));
      Assert.True(Condition("&1 >= 8 AND &1 <= 8"));
      // A bare value, NOT on a string and an attribute missing from the dictionary are errors, so
      // null is expected rather than false.
      Assert.Null(Condition("&1"));
      Assert.Null(Condition("NOT $1"));
      Assert.Null(Condition("$3 = \"innen\""));
    }

    [Fact]
    public void GetAssignsByObjKindTakesTheFittingRulesOfTheBestPriority()
    {
      TestEnv.Start();
      CostElementMod backstein = CostElementBroker.GetCostElementByName("C2.01010101");
      CadObjectMod w1 = CadVariantBroker.GetObjectByCADId("W1");
      // Before the inserts, W1 gets exactly one rule for this element, and its condition names
      // Backstein.
      Assert.Contains("Backstein", ArCalcFunction.GetAssignsByObjKind(w1, backstein).Single().Conditions);

      foreach (var rule in new[] { new { Prio = 2, Kind = 1, Cond = "&1 > 12" }, new { Prio = 2, Kind = 1, Cond = "$2 = \"ja\"" },
        new { Prio = 3, Kind = 1, Cond = "&1 > 100" }, new { Prio = 5, Kind = 2, Cond = "" }, new { Prio = 0, Kind = 1, Cond = "" } })
        CostAssignBroker.InsertCostAssign(new CostAssignMod { CostName = backstein.Name, ObjectKindId = rule.Kind, ValueKindId = 1, Formula = "&1", Conditions = rule.Cond, Prio = rule.Prio });
      // The inserted rows are expected in the results only after the rules are reloaded.
      CostElementBroker.LoadCostAssigns();

      // W1 is expected to get just the two priority-2 rules of kind 1: neither the priority-0
      // rule, nor the priority-3 rule, nor the earlier Backstein rule.
      Assert.Equal(new[] { "$2 = \"ja\"", "&1 > 12" }, ArCalcFunction.GetAssignsByObjKind(w1, backstein).Select(a => a.Conditions).OrderBy(c => c));
      // W3 gets only the empty-condition rule of kind 2.
      Assert.Equal(new[] { "" }, ArCalcFunction.GetAssignsByObjKind(CadVariantBroker.GetObjectByCADId("W3"), backstein).Select(a => a.Conditions));
    }
  }
}
