// Stand-in for the onboarding SDK: the handler of a finished onboarding experience.
namespace AppOnboard
{
	public delegate void AppOnboardExperienceCompletedDelegate(bool reachedEnd, bool storeVisited);
}
