// Stand-in for outside libraries that src names only in using lines (SimpleJSON in Arena.cs, UniRx in AnalyticsManager.cs): nothing from them is used, so the namespaces are empty.
namespace SimpleJSON
{
}

namespace UniRx
{
}
