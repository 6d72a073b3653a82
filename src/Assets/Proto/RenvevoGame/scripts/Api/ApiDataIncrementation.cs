/*
 * Holds a field name, an integer increment and a level-data id, each set once by the single
 * constructor.
 */
namespace Assets.Proto.RenvevoGame.scripts.Api
{
    class ApiDataIncrementation
    {
        public int incrementation;
        public string field;
        public int idlevelData;
        public ApiDataIncrementation(string pField, int increment, int pIdlevelData)
        {
            incrementation = increment;
            field = pField;
            idlevelData = pIdlevelData;
        }
    }
}
