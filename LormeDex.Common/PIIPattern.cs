/*
 * Pairs an integer Id with type and expression strings; its string form is the type string alone.
 */
namespace LormeDex.Common
{
    public class PIIPattern
    {
        public int Id { get; set; }
        public string PIITypes { get; set; }
        public string PIIRegExExpressions { get; set; }
        public override string ToString()
        {
            return PIITypes;
        }
    }
}
