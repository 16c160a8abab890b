 /*
  * Holds a code and name pair as two settable strings.
  */
 namespace Sage50.Entities
{
    public class NominalCode
    {
        public string SACODE { get; set; }

        public string SANAME { get; set; }
    }
}
