// Stand-in for the GameAnalytics and Firebase Analytics SDKs: the game only imports their
// namespaces and calls nothing of them.
namespace GameAnalyticsSDK { }

namespace Firebase.Analytics { }
