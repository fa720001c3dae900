/*
 * Holds one class record; ToString returns only ClassName, so string conversion leaves out Id,
 * ClassType and Pattern.
 */
namespace BelroLio.Common
{
    public class ClassTypes
    {
        public int Id { get; set; }

        public string ClassName { get; set; }

        public string ClassType { get; set; }

        public string Pattern { get; set; }


        public override string ToString()
        {
            return ClassName;
        }

    }
}
