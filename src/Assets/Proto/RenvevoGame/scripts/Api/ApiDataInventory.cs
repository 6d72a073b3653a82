/*
 * Holds a family id, a brick-parent id and an increment; the constructor takes family first, then
 * parent, then increment, not in field order.
 */
namespace Assets.Proto.RenvevoGame.scripts.Api
{
    class ApiDataInventory
    {
        public int BrickParent_idBrickParent;
        public int incrementation;
        public int idFamily;
        public ApiDataInventory(int pIdFamily, int pIdBrickParent, int pIncrement)
        {
            incrementation = pIncrement;
            idFamily = pIdFamily;
            BrickParent_idBrickParent = pIdBrickParent;
        }
    }
}
