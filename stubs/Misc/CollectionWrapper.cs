// Stand-in for Json.NET's CollectionWrapper<T> (internal in the NuGet package); the game only constructs one so that
// ahead-of-time compilers keep the generic type.
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
    public class CollectionWrapper<T>
    {
        public CollectionWrapper(IList<T> list)
        {
        }
    }
}
