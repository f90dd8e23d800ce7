/*
 * Evaluates a formula by recursive descent over one shared cursor. Parse resets the text, position
 * and variables, then each level calls the next tighter one (or, and, comparison, sum, product,
 * power, unary), so precedence follows call depth. Peek, Accept and AcceptWord skip whitespace and
 * move the cursor only on a match. Because this state lives in fields, one instance evaluates one
 * expression at a time.
 */
using System;
using System.Collections;
using System.Globalization;

namespace RennoRio.Business
{
    /// <summary>
    /// Evaluates the formula of a composite definition: numbers, variables, + - * / ^, comparisons
    /// (&lt; &lt;= &gt; &gt;= = == != &lt;&gt;), and/or/not (also &amp;&amp; || !) and brackets. A
    /// comparison or logical operation gives 1 for true and 0 for false.
    /// </summary>
    public class ExpressionParser
    {
        private string text;
        private int position;
        private Hashtable variables;

        /// <summary>
        /// Evaluates the expression with the given variable values; throws on a syntax error or
        /// an unknown variable.
        /// </summary>
        public double Parse(string expression, Hashtable variables)
        {
            // A null expression becomes empty, which ParseUnary rejects as "Unexpected end of the
            // expression".
            text = expression ?? "";
            position = 0;
            this.variables = variables;
            double value = ParseOr();
            SkipSpaces();
            // Input left over after a full expression is an error; for example "1 2" reads 1 and
            // then stops at "2".
            if (position < text.Length)
            {
                throw new FormatException("Unexpected '" + text[position] + "' at position " + (position + 1));
            }
            return value;
        }

        private double ParseOr()
        {
            double value = ParseAnd();
            while (Accept("||") || AcceptWord("or"))
            {
                double right = ParseAnd();
                // The right side is always evaluated, with no short-circuit, so an unknown
                // variable there still throws.
                value = (value != 0 || right != 0) ? 1 : 0;
            }
            return value;
        }

        private double ParseAnd()
        {
            double value = ParseComparison();
            while (Accept("&&") || AcceptWord("and"))
            {
                double right = ParseComparison();
                value = (value != 0 && right != 0) ? 1 : 0;
            }
            return value;
        }

        private double ParseComparison()
        {
            double value = ParseSum();
            while (true)
            {
                // Two-character tokens are tried before their one-character prefixes so that
                // "a<=b" is not read as "<" followed by "=b". Comparisons chain from the left: "1
                // < 2 < 3" gives (1<2)=1, then 1<3=1.
                if (Accept("<=")) value = value <= ParseSum() ? 1 : 0;
                else if (Accept(">=")) value = value >= ParseSum() ? 1 : 0;
                else if (Accept("!=") || Accept("<>")) value = value != ParseSum() ? 1 : 0;
                else if (Accept("==") || Accept("=")) value = value == ParseSum() ? 1 : 0;
                else if (Accept("<")) value = value < ParseSum() ? 1 : 0;
                else if (Accept(">")) value = value > ParseSum() ? 1 : 0;
                else return value;
            }
        }

        private double ParseSum()
        {
            double value = ParseProduct();
            while (true)
            {
                if (Accept("+")) value += ParseProduct();
                else if (Accept("-")) value -= ParseProduct();
                else return value;
            }
        }

        private double ParseProduct()
        {
            double value = ParsePower();
            while (true)
            {
                if (Accept("*")) value *= ParsePower();
                else if (Accept("/"))
                {
                    double divisor = ParsePower();
                    // Division by zero gives 0, not infinity; "5/0" evaluates to 0.
                    value = divisor == 0 ? 0 : value / divisor;
                }
                else return value;
            }
        }

        private double ParsePower()
        {
            double value = ParseUnary();
            // Recursing on the right makes ^ right-associative: "2^3^2" is 2^9 = 512.
            return Accept("^") ? Math.Pow(value, ParsePower()) : value;
        }

        private double ParseUnary()
        {
            // Unary signs bind tighter than ^, because ParsePower calls ParseUnary: "-2^2" is
            // (-2)^2 = 4.
            if (Accept("-")) return -ParseUnary();
            if (Accept("+")) return ParseUnary();
            // The "!=" check keeps the first character of that operator from being read as "not".
            // For example, "!x" gives 1 when x is 0.
            if (AcceptWord("not") || (!Peek("!=") && Accept("!"))) return ParseUnary() == 0 ? 1 : 0;
            if (Accept("("))
            {
                double value = ParseOr();
                if (!Accept(")")) throw new FormatException("Missing ')' at position " + (position + 1));
                return value;
            }
            SkipSpaces();
            int start = position;
            // A number is a run of digits and dots, with no exponent. "1.2.3" reaches double.Parse
            // and throws.
            if (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
            {
                while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.')) position++;
                return double.Parse(text.Substring(start, position - start), CultureInfo.InvariantCulture);
            }
            while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_' || text[position] == '.')) position++;
            if (start == position)
            {
                throw new FormatException(position < text.Length ? "Unexpected '" + text[position] + "' at position " + (position + 1) : "Unexpected end of the expression");
            }
            string name = text.Substring(start, position - start);
            if (variables == null || !variables.ContainsKey(name))
            {
                throw new FormatException("Unknown variable: " + name);
            }
            // Stored values are converted with the invariant culture, so a string value must use
            // "." as its decimal point.
            return Convert.ToDouble(variables[name], CultureInfo.InvariantCulture);
        }

        private void SkipSpaces()
        {
            while (position < text.Length && char.IsWhiteSpace(text[position])) position++;
        }

        private bool Peek(string token)
        {
            SkipSpaces();
            // Near the end of the text, fewer characters are compared, so a token that does not
            // fit returns false.
            return string.CompareOrdinal(text, position, token, 0, token.Length) == 0;
        }

        private bool Accept(string token)
        {
            if (!Peek(token)) return false;
            position += token.Length;
            return true;
        }

        private bool AcceptWord(string word)
        {
            SkipSpaces();
            int end = position + word.Length;
            if (end > text.Length || string.Compare(text, position, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) != 0) return false;
            // Requires a word boundary, so "order" or "android" stays a variable name instead of
            // matching "or" or "and".
            if (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_')) return false;
            position = end;
            return true;
        }
    }
}
