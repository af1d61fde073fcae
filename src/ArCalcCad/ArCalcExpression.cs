/*
 * Translates the formulas and conditions of the assignment rules between the display form and the
 * database form, and evaluates them. Tokenize splits either form into tokens. StringToDBFormel
 * resolves names against an object kind and checks the syntax, and Join writes the tokens back out
 * in either form. Evaluation is a recursive-descent parser over m_tokens and m_pos, running from
 * ParseOr down to ParsePrimary and computing values on the way, with value kinds taken from m_vals
 * and attributes from m_atts. Errors are thrown as EvalException, and Run turns them into result
 * codes. These fields hold the state of one evaluation at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ArCalcCad
{
    /// <summary>
    /// Formeln und Bedingungen der Zuordnungsregeln.
    /// Anzeigeform: Namen der Wertarten (Name.Gewerk) und Attribute, '...' um Namen mit Sonderzeichen.
    /// Datenbankform: &amp;Wertart-Id, &amp;Wertart-Id.Gewerk-Id, $Attribut-Id.
    /// Operatoren: + - * / ( ) = &lt;&gt; &gt; &lt; &gt;= &lt;= NOT AND OR, auf Text ?* (beginnt mit),
    /// *? (endet mit), ? (enthält), ?! (enthält nicht).
    /// </summary>
    public class ArCalcExpression
    {
        /// <summary>
        /// Result codes: syntax error; a value, attribute or name that cannot be resolved; and a
        /// value of the wrong kind, such as text where a bool is needed or a formula that gives no
        /// finite number.
        /// </summary>
        public const int OK = 0;
        public const int ERR_SYNTAX = 1;
        public const int ERR_UNKNOWN = 2;
        public const int ERR_TYPE = 3;

        /// <summary>
        /// Characters that force a name into apostrophes in the display form, since the tokenizer
        /// would read them as something other than part of a name.
        /// </summary>
        private const string SpecialChars = " +-*/()=<>?!'\".,&$";
        /// <summary>
        /// Array.Find takes the first match, so two-character operators come before their
        /// one-character prefixes: '&lt;&gt;' is found before '&lt;', '?*' before '?', and '*?'
        /// before '*'.
        /// </summary>
        private static readonly string[] Operators = { "<>", ">=", "<=", "?*", "*?", "?!", "+", "-", "*", "/", "(", ")", "=", ">", "<", "?" };

        private enum TokenKind { Number, Text, Value, Attribute, Name, Operator }

        /// <summary>
        /// A Name token is unresolved display text; StringToDBFormel turns it in place into a Value
        /// or Attribute token with its Id and CraftId, where CraftId 0 means no craft.
        /// </summary>
        private class Token
        {
            public TokenKind Kind;
            public string Text;     // Zahl, Text, Operator oder Name
            public string Craft;    // Gewerk eines Namens
            public int Id;          // Wertart oder Attribut
            public int CraftId;
        }

        /// <summary>
        /// Thrown anywhere in the parser to abort the whole evaluation; Run catches it and returns
        /// Code.
        /// </summary>
        private class EvalException : Exception
        {
            public readonly int Code;
            public EvalException(int code) { Code = code; }
        }

        private List<Token> m_tokens;
        private int m_pos;
        /// <summary>
        /// Check mode: every operand and result is null, so Run validates only the structure, never
        /// types or whether values exist.
        /// </summary>
        private bool m_check;
        private Dictionary<string, double> m_vals;
        private Dictionary<int, string> m_atts;

        #region Umwandlung

        /// <summary>
        /// True when a name cannot be written bare: it is empty, does not start with a letter or
        /// underscore, is NOT, AND or OR in any case, or contains a special character. Quote then
        /// wraps it, so 'and' and 'a b' read back as names.
        /// </summary>
        public static bool ContainsSpecialChar(string name)
        {
            if (name.Length == 0 || !(char.IsLetter(name[0]) || name[0] == '_') || IsKeyword(name))
                return true;
            foreach (char ch in name)
                if (SpecialChars.IndexOf(ch) >= 0)
                    return true;
            return false;
        }

        /// <summary>
        /// Anzeigeform in Datenbankform; null bei Syntaxfehler oder unbekanntem Namen
        /// </summary>
        public static string StringToDBFormel(string text, CadObjectKindMod objectKind)
        {
            // Tokenize returns null on an unclosed quote, a malformed number or an unknown
            // character, and so does this method.
            List<Token> tokens = Tokenize(text ?? "");
            if (tokens == null)
                return null;
            foreach (Token token in tokens)
            {
                if (token.Kind != TokenKind.Name)
                    continue;
                CadValueKindMod valueKind = null;
                CadAttributeIdMod attr = null;
                if (objectKind != null)
                {
                    // Names compare case-insensitively; with several matches the last one wins, as
                    // the loops do not stop.
                    foreach (CadValueKindMod vk in objectKind.ValueKinds.Values)
                        if (string.Equals(vk.Name, token.Text, StringComparison.OrdinalIgnoreCase))
                            valueKind = vk;
                    foreach (CadAttributeIdMod a in objectKind.AttributeIds.Values)
                        if (string.Equals(a.Name, token.Text, StringComparison.OrdinalIgnoreCase))
                            attr = a;
                }
                // A value kind takes precedence over an attribute of the same name. A craft suffix
                // is allowed only on value kinds and must name a known craft. A name matching
                // neither returns null, as does any name when objectKind is null.
                if (valueKind != null)
                {
                    token.Kind = TokenKind.Value;
                    token.Id = valueKind.Id;
                    if (token.Craft != null)
                    {
                        CadCraftMod craft = CadCraftBroker.GetCraftByName(token.Craft);
                        if (craft == null)
                            return null;
                        token.CraftId = craft.Id;
                    }
                }
                else if (attr != null && token.Craft == null)
                {
                    token.Kind = TokenKind.Attribute;
                    token.Id = attr.Id;
                }
                else
                    return null;
            }
            // Once all names are resolved, the tokens are parsed in check mode, which needs no
            // values, to reject bad structure such as '1 +' or '(1'; empty text skips the check
            // and yields an empty string.
            ArCalcExpression expr = new ArCalcExpression { m_tokens = tokens, m_check = true };
            object dummy;
            if (tokens.Count > 0 && expr.Run(out dummy) != OK)
                return null;
            // The database form uses only ids, so value kind 12 with craft 3 is written &12.3 and
            // attribute 5 is written $5.
            return Join(tokens, true);
        }

        /// <summary>
        /// Datenbankform in Anzeigeform
        /// </summary>
        public static string DBFormelToString(string formula)
        {
            List<Token> tokens = Tokenize(formula ?? "");
            // Text that cannot be tokenized comes back unchanged.
            return tokens == null ? formula : Join(tokens, false);
        }

        private static string Join(List<Token> tokens, bool dbForm)
        {
            // Tokens are joined with single spaces, so spacing is normalised: '(1+2)' becomes '( 1
            // + 2 )'.
            StringBuilder sb = new StringBuilder();
            foreach (Token token in tokens)
            {
                if (sb.Length > 0)
                    sb.Append(' ');
                switch (token.Kind)
                {
                    case TokenKind.Text:
                        // Text has no escape, so it is written back between double quotes exactly
                        // as it was read.
                        sb.Append('"').Append(token.Text).Append('"');
                        break;
                    case TokenKind.Value:
                        CadValueKindMod valueKind = CadValueKindBroker.GetValueKindById(token.Id);
                        CadCraftMod craft = CadCraftBroker.GetCraftById(token.CraftId);
                        // The display form names the value kind only when it and any craft are
                        // known, and keeps the ids otherwise, so the output tokenizes again: value
                        // kind 12 with an unknown craft 3 stays &12.3.
                        if (dbForm || valueKind == null || (token.CraftId > 0 && craft == null))
                            sb.Append('&').Append(token.Id);
                        else
                            sb.Append(Quote(valueKind.Name));
                        if (token.CraftId > 0)
                            sb.Append('.').Append(dbForm || valueKind == null || craft == null ? token.CraftId.ToString() : Quote(craft.Name));
                        break;
                    case TokenKind.Attribute:
                        CadAttributeIdMod attr;
                        // An attribute id that is not known stays as $id in the display form.
                        if (dbForm || !CadObjectKindBroker.AttributeIds.TryGetValue(token.Id, out attr))
                            sb.Append('$').Append(token.Id);
                        else
                            sb.Append(Quote(attr.Name));
                        break;
                    case TokenKind.Name:
                        // Unresolved names only get here from DBFormelToString, where they are
                        // echoed back and quoted as needed.
                        sb.Append(Quote(token.Text));
                        if (token.Craft != null)
                            sb.Append('.').Append(Quote(token.Craft));
                        break;
                    default:
                        sb.Append(token.Text);
                        break;
                }
            }
            return sb.ToString();
        }

        private static string Quote(string name)
        {
            return ContainsSpecialChar(name) ? "'" + name + "'" : name;
        }

        private static bool IsKeyword(string word)
        {
            string upper = word.ToUpperInvariant();
            return upper == "NOT" || upper == "AND" || upper == "OR";
        }

        private static List<Token> Tokenize(string text)
        {
            List<Token> tokens = new List<Token>();
            int pos = 0;
            while (pos < text.Length)
            {
                char ch = text[pos];
                if (char.IsWhiteSpace(ch))
                {
                    pos++;
                }
                else if (char.IsDigit(ch) || (ch == '.' && pos + 1 < text.Length && char.IsDigit(text[pos + 1])))
                {
                    // A number is a run of digits and dots and may start with a dot before a
                    // digit; '.5' is accepted, while '1.2.3' fails the invariant parse and makes
                    // the whole text invalid.
                    int start = pos;
                    while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
                        pos++;
                    double dummy;
                    string number = text.Substring(start, pos - start);
                    if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out dummy))
                        return null;
                    tokens.Add(new Token { Kind = TokenKind.Number, Text = number });
                }
                else if (ch == '"')
                {
                    // Text runs to the next double quote; without a closing quote the result is
                    // null.
                    int end = text.IndexOf('"', pos + 1);
                    if (end < 0)
                        return null;
                    tokens.Add(new Token { Kind = TokenKind.Text, Text = text.Substring(pos + 1, end - pos - 1) });
                    pos = end + 1;
                }
                else if (ch == '&' || ch == '$')
                {
                    // An id prefix needs at least one digit. NumberStyles.None allows digits only,
                    // and an id too large for int fails the parse and returns null.
                    int start = ++pos;
                    while (pos < text.Length && char.IsDigit(text[pos]))
                        pos++;
                    int id;
                    if (pos == start || !int.TryParse(text.Substring(start, pos - start), NumberStyles.None, CultureInfo.InvariantCulture, out id))
                        return null;
                    Token token = new Token { Kind = ch == '&' ? TokenKind.Value : TokenKind.Attribute, Id = id };
                    // Only &-ids take a craft id, given as a dot followed by digits, as in &12.3.
                    if (ch == '&' && pos + 1 < text.Length && text[pos] == '.' && char.IsDigit(text[pos + 1]))
                    {
                        start = ++pos;
                        while (pos < text.Length && char.IsDigit(text[pos]))
                            pos++;
                        int craftId;
                        if (!int.TryParse(text.Substring(start, pos - start), NumberStyles.None, CultureInfo.InvariantCulture, out craftId))
                            return null;
                        token.CraftId = craftId;
                    }
                    tokens.Add(token);
                }
                else if (ch == '\'' || char.IsLetter(ch) || ch == '_')
                {
                    string name = ReadName(text, ref pos);
                    if (name == null)
                        return null;
                    // Keywords become operators only when unquoted, so a name written 'and' in
                    // apostrophes stays a name; the operator text is uppercased to match Accept.
                    if (IsKeyword(name) && ch != '\'')
                    {
                        tokens.Add(new Token { Kind = TokenKind.Operator, Text = name.ToUpperInvariant() });
                        continue;
                    }
                    Token token = new Token { Kind = TokenKind.Name, Text = name };
                    // A dot right after a name, followed by a letter or an apostrophe, introduces
                    // the craft name, as in A.B or 'a b'.'c'.
                    if (pos + 1 < text.Length && text[pos] == '.' && (text[pos + 1] == '\'' || char.IsLetter(text[pos + 1])))
                    {
                        pos++;
                        token.Craft = ReadName(text, ref pos);
                        if (token.Craft == null)
                            return null;
                    }
                    tokens.Add(token);
                }
                else
                {
                    // Anything else must be an operator at this position; an unmatched character
                    // such as a comma returns null.
                    string op = Array.Find(Operators, o => string.CompareOrdinal(text, pos, o, 0, o.Length) == 0);
                    if (op == null)
                        return null;
                    tokens.Add(new Token { Kind = TokenKind.Operator, Text = op });
                    pos += op.Length;
                }
            }
            return tokens;
        }

        private static string ReadName(string text, ref int pos)
        {
            // A quoted name runs to the next apostrophe and may hold any other character; an
            // unquoted name is a run of letters, digits and underscores.
            if (text[pos] == '\'')
            {
                int end = text.IndexOf('\'', pos + 1);
                if (end < 0)
                    return null;
                string quoted = text.Substring(pos + 1, end - pos - 1);
                pos = end + 1;
                return quoted;
            }
            int start = pos;
            while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_'))
                pos++;
            return text.Substring(start, pos - start);
        }

        #endregion

        #region Auswertung

        /// <summary>
        /// berechnet eine Formel; 0, wenn sie berechnet werden konnte
        /// </summary>
        public int Eval(string formula, Dictionary<string, double> vals, out double result)
        {
            // result stays 0 on error. A formula must give a finite number, so a comparison (a
            // bool) and 1/0 (infinity) both give ERR_TYPE.
            result = 0;
            object value;
            int ret = Eval(formula, null, vals, out value);
            if (ret != OK)
                return ret;
            if (!(value is double) || double.IsNaN((double)value) || double.IsInfinity((double)value))
                return ERR_TYPE;
            result = (double)value;
            return OK;
        }

        /// <summary>
        /// prüft eine Bedingung; eine leere Bedingung ist wahr; 0, wenn sie geprüft werden konnte
        /// </summary>
        public int Eval(string condition, Dictionary<int, string> atts, Dictionary<string, double> vals, out bool result)
        {
            // result starts true and stays true on error, so callers must check the return code.
            result = true;
            if (string.IsNullOrWhiteSpace(condition))
                return OK;
            object value;
            int ret = Eval(condition, atts, vals, out value);
            if (ret != OK)
                return ret;
            if (!(value is bool))
                return ERR_TYPE;
            result = (bool)value;
            return OK;
        }

        private int Eval(string text, Dictionary<int, string> atts, Dictionary<string, double> vals, out object value)
        {
            value = null;
            // Each call replaces the tokens and value tables, so an instance can be reused for one
            // evaluation after another. Blank text is ERR_SYNTAX here. With null atts, as from the
            // formula overload, any $ id gives ERR_UNKNOWN.
            m_tokens = Tokenize(text ?? "");
            if (m_tokens == null || m_tokens.Count == 0)
                return ERR_SYNTAX;
            m_vals = vals ?? new Dictionary<string, double>();
            m_atts = atts ?? new Dictionary<int, string>();
            return Run(out value);
        }

        /// <summary>
        /// wertet die Tokens aus, ohne Werte (m_check) nur die Syntax
        /// </summary>
        private int Run(out object value)
        {
            value = null;
            try
            {
                // Parsing restarts at the first token; tokens left over after a complete
                // expression, as in '1 2', give ERR_SYNTAX.
                m_pos = 0;
                value = ParseOr();
                return m_pos == m_tokens.Count ? OK : ERR_SYNTAX;
            }
            catch (EvalException ex)
            {
                return ex.Code;
            }
        }

        /// <summary>
        /// Consumes the current token only when it is this operator.
        /// </summary>
        private bool Accept(string op)
        {
            if (m_pos < m_tokens.Count && m_tokens[m_pos].Kind == TokenKind.Operator && m_tokens[m_pos].Text == op)
            {
                m_pos++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Precedence rises from OR through AND, NOT, comparison, addition and multiplication to
        /// unary signs and primaries; the loops make the binary levels left-associative.
        /// </summary>
        private object ParseOr()
        {
            object left = ParseAnd();
            while (Accept("OR"))
            {
                object right = ParseAnd();
                // Both sides are always evaluated, since | and & do not short-circuit, so '1 = 1
                // OR $7 = 1' gives ERR_UNKNOWN when attribute 7 is missing.
                left = m_check ? null : (object)(ToBool(left) | ToBool(right));
            }
            return left;
        }

        private object ParseAnd()
        {
            object left = ParseNot();
            while (Accept("AND"))
            {
                object right = ParseNot();
                left = m_check ? null : (object)(ToBool(left) & ToBool(right));
            }
            return left;
        }

        private object ParseNot()
        {
            // NOT binds more loosely than comparison, so 'NOT 1 = 2' is NOT (1 = 2) and is true.
            if (Accept("NOT"))
            {
                object operand = ParseNot();
                return m_check ? null : (object)!ToBool(operand);
            }
            return ParseCompare();
        }

        private object ParseCompare()
        {
            object left = ParseAdd();
            // Only one comparison is allowed per level: after the first match the method returns,
            // so '1 = 1 = 1' leaves tokens over and Run reports ERR_SYNTAX.
            foreach (string op in new[] { "=", "<>", ">=", "<=", ">", "<", "?*", "*?", "?!", "?" })
            {
                if (!Accept(op))
                    continue;
                object right = ParseAdd();
                if (m_check)
                    return null;
                // Text operators turn both sides into text and ignore case, so "Ab" ?* "a" is
                // true; a bool operand gives ERR_TYPE.
                if (op.Contains("?"))
                {
                    string l = ToText(left), r = ToText(right);
                    switch (op)
                    {
                        case "?*": return l.StartsWith(r, StringComparison.OrdinalIgnoreCase);
                        case "*?": return l.EndsWith(r, StringComparison.OrdinalIgnoreCase);
                        case "?": return l.IndexOf(r, StringComparison.OrdinalIgnoreCase) >= 0;
                        default: return l.IndexOf(r, StringComparison.OrdinalIgnoreCase) < 0;
                    }
                }
                // Both sides compare as numbers when each is a double or a string that parses
                // invariantly, so attribute text "10" > 9 is true; otherwise they compare as
                // case-insensitive text, so "abc" = "ABC" is true.
                double ln, rn;
                int cmp = TryNumber(left, out ln) && TryNumber(right, out rn)
                    ? ln.CompareTo(rn)
                    : string.Compare(ToText(left), ToText(right), StringComparison.OrdinalIgnoreCase);
                switch (op)
                {
                    case "=": return cmp == 0;
                    case "<>": return cmp != 0;
                    case ">=": return cmp >= 0;
                    case "<=": return cmp <= 0;
                    case ">": return cmp > 0;
                    default: return cmp < 0;
                }
            }
            return left;
        }

        private object ParseAdd()
        {
            object left = ParseMul();
            while (true)
            {
                bool plus = Accept("+");
                if (!plus && !Accept("-"))
                    return left;
                object right = ParseMul();
                // ToNumber accepts numeric strings, so an attribute holding "2" adds as 2; left
                // associativity makes 8 - 3 - 2 equal 3.
                left = m_check ? null : (object)(plus ? ToNumber(left) + ToNumber(right) : ToNumber(left) - ToNumber(right));
            }
        }

        private object ParseMul()
        {
            object left = ParseUnary();
            while (true)
            {
                bool mul = Accept("*");
                if (!mul && !Accept("/"))
                    return left;
                object right = ParseUnary();
                // Division by zero is not trapped here; it gives infinity or NaN, which the
                // formula Eval rejects with ERR_TYPE.
                left = m_check ? null : (object)(mul ? ToNumber(left) * ToNumber(right) : ToNumber(left) / ToNumber(right));
            }
        }

        private object ParseUnary()
        {
            // Signs bind more tightly than * and /, so -2 * 3 is (-2) * 3, and repeated signs
            // nest, so - -2 is 2.
            if (Accept("-"))
            {
                object operand = ParseUnary();
                return m_check ? null : (object)(-ToNumber(operand));
            }
            if (Accept("+"))
                return ParseUnary();
            return ParsePrimary();
        }

        private object ParsePrimary()
        {
            if (Accept("("))
            {
                object inner = ParseOr();
                // A missing closing parenthesis is a syntax error.
                if (!Accept(")"))
                    throw new EvalException(ERR_SYNTAX);
                return inner;
            }
            // Running out of tokens where an operand is expected, as in '1 +', is a syntax error.
            if (m_pos >= m_tokens.Count)
                throw new EvalException(ERR_SYNTAX);
            Token token = m_tokens[m_pos++];
            // In check mode any non-operator token passes as an operand without any value being
            // looked up, while an operator here still reaches the default case, so '1 + * 2' gives
            // ERR_SYNTAX.
            if (m_check && token.Kind != TokenKind.Operator)
                return null;
            switch (token.Kind)
            {
                case TokenKind.Number:
                    return double.Parse(token.Text, CultureInfo.InvariantCulture);
                case TokenKind.Text:
                    return token.Text;
                case TokenKind.Value:
                    double value;
                    // Values are looked up under the same key that CadObjectValueMod.Key builds:
                    // '12' for &12 and '12.3' for &12.3.
                    if (!m_vals.TryGetValue(token.CraftId > 0 ? token.Id + "." + token.CraftId : token.Id.ToString(), out value))
                        throw new EvalException(ERR_UNKNOWN);
                    return value;
                case TokenKind.Attribute:
                    string att;
                    if (!m_atts.TryGetValue(token.Id, out att))
                        throw new EvalException(ERR_UNKNOWN);
                    // A null attribute value counts as empty text.
                    return att ?? "";
                case TokenKind.Name:
                    // Names must be turned into ids before evaluation; a name left unresolved
                    // counts as unknown.
                    throw new EvalException(ERR_UNKNOWN);
                default:
                    throw new EvalException(ERR_SYNTAX);
            }
        }

        private static bool TryNumber(object value, out double number)
        {
            number = 0;
            // Strings parse with the invariant culture and NumberStyles.Float, so '1.5' is a
            // number and '1,5' is not.
            if (value is double)
            {
                number = (double)value;
                return true;
            }
            return value is string && double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        private static double ToNumber(object value)
        {
            double number;
            if (!TryNumber(value, out number))
                throw new EvalException(ERR_TYPE);
            return number;
        }

        private static bool ToBool(object value)
        {
            // AND, OR and NOT accept only bool operands; numbers and text give ERR_TYPE.
            if (!(value is bool))
                throw new EvalException(ERR_TYPE);
            return (bool)value;
        }

        private static string ToText(object value)
        {
            if (value is bool)
                throw new EvalException(ERR_TYPE);
            // Numbers become text in invariant form, so 2.5 becomes '2.5'.
            return value is double ? ((double)value).ToString(CultureInfo.InvariantCulture) : (string)value;
        }

        #endregion
    }
}
