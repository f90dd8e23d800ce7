/*
 * Keeps two values of independent types together; the constructor sets both, and either can be
 * replaced later.
 */
namespace RennoRio.Business.Collections
{
    /// <summary>
    /// Two values kept together.
    /// </summary>
    public class Pair<TFirst, TSecond>
    {
        public TFirst First { get; set; }
        public TSecond Second { get; set; }

        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }
    }
}
