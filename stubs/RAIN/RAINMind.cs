// Stand-in for RAIN's mind (RAIN.Minds): the behaviour trees are RAIN assets, not code, so nothing runs here.
namespace RAIN.Minds
{
    public class RAINMind
    {
        public void AIInit()
        {
        }
    }
}
