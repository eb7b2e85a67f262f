// Stand-ins for the services the game reports to: the leaderboard behind Unity's Social API, and
// the ad network's interstitials. Neither is rebuilt: they keep or print what they are sent.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms {
	public class Leaderboards {
		public List<(string board, long score)> posted = new List<(string, long)> ();
		public void ReportScore (long score, string board, Action<bool> callback) {
			posted.Add ((board, score));
			Console.WriteLine ("LEADERBOARD " + board + ": " + score);
			callback (true);
		}
	}
}

namespace UnityEngine {
	public static class Social {
		public static SocialPlatforms.Leaderboards Active = new SocialPlatforms.Leaderboards ();
		public static void ReportScore (long score, string board, Action<bool> callback) { Active.ReportScore (score, board, callback); }
	}
}

namespace UnityEngine.Advertisements {
	public static class Advertisement {
		public static void Show () { Console.WriteLine ("AD interstitial shown"); }
	}
}
