// Stand-in for RAIN's aspect (RAIN.Entities.Aspects): a named, switchable trait of an entity that sensors look for.
namespace RAIN.Entities.Aspects
{
    public class RAINAspect
    {
        public RAINAspect(string aspectName)
        {
            AspectName = aspectName;
            IsActive = true;
        }

        public string AspectName { get; set; }

        public bool IsActive { get; set; }

        public RAIN.Entities.Entity Entity { get; internal set; }
    }
}
