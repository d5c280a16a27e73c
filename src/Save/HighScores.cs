/*
 * Keeps a ten-entry high-score table in player prefs, one name key and one score key per slot
 * index, with slot 0 holding the top score. HighScores is the entry point: each of its public
 * calls first runs GetHighScores, which moves plaintext V1 entries into SecurePlayerPrefs-backed
 * V2 storage when V2 is empty and V1 is not. It then hands the request to HighScoresV2. V2 seeds
 * the table with default entries whenever its slot-0 name key is missing. Inserts shift lower
 * entries down one slot and drop the last, so the table stays in descending order.
 */
using Assets.Scripts.Save.Encryption;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Save
{
	public struct HighScore
	{
		public string Initials { get; private set; }
		public int Score { get; private set; }
		
		public HighScore(string initials, int score)
		{
			Initials = initials;
			Score = score;
		}
	}

	public class HighScores
	{
		public static HighScore[] GetHighScores()
		{
			// Migration runs only while V2 has no slot-0 entry. After V2 holds anything, including
			// seeded defaults, V1 is never read again.
			if (!HighScoresV2.HasEntries() && HighScoresV1.HasEntries()) {
				MigrateScores();
			}

			return HighScoresV2.GetHighScores();
		}

		private static void MigrateScores() {
            Debug.Log("Migrating high scores to v2");
			var scoresV1 = HighScoresV1.GetHighScores();
			foreach (var score in scoresV1) {
				// Writes all ten V1 slots into the same V2 slots. An unset V1 slot arrives as
				// empty initials with a score of 0.
				HighScoresV2.SetHighScores(scoresV1);
			}
		}

		/// <summary>
		/// These read the table first, so old scores migrate before V2 fills in defaults.
		/// </summary>
		public static bool IsHighScore(int score)
		{
			GetHighScores();
            return HighScoresV2.IsHighScore(score);
		}

		public static bool IsTopScore(int score) {
			GetHighScores();
			return HighScoresV2.IsTopScore(score);
		}

		public static void InsertHighScore(string initials, int score)
		{
			GetHighScores();
			HighScoresV2.InsertHighScore(initials, score);
		}

		public static void InitDefaults() {
			HighScoresV2.InitDefaults();
		}
	}

	// WARNING - older high scores are still plaintext-stored
	public class HighScoresV1
	{
		private static readonly string NAME_PREFIX = "hi.v1.name.";
		private static readonly string SCORE_PREFIX = "hi.v1.score.";

		public static bool HasEntries() {
			// Only the slot-0 name key is checked, so a table with a missing later slot still
			// counts as present.
			return PlayerPrefs.HasKey(NAME_PREFIX + "0");
		}

		public static HighScore[] GetHighScores()
		{
			// Missing keys read as empty initials and 0, so this always returns exactly ten
			// entries.
			HighScore[] scores = new HighScore[10];
			for (int i = 0; i < 10; i++)
			{
				scores[i] = new HighScore(GetInitialsAt(i), GetScoreAt(i));
			}
			return scores;
		}

		private static int GetScoreAt(int idx)
		{
			return PlayerPrefs.GetInt(SCORE_PREFIX + idx, 0);
		}

		private static string GetInitialsAt(int idx)
		{
			return PlayerPrefs.GetString(NAME_PREFIX + idx, "");
		}

		private static void SetScoreAt(int idx, int score)
		{
			PlayerPrefs.SetInt(SCORE_PREFIX + idx, score);
		}

		private static void SetInitialsAt(int idx, string initials)
		{
			PlayerPrefs.SetString(NAME_PREFIX + idx, initials);
		}
	}

	// Migrate to encrypted save data to resist tampering
	public class HighScoresV2
	{
		/// <summary>
		/// Ten names for ten slots; InitDefaults draws them without replacement, so each appears
		/// exactly once in a shuffled order.
		/// </summary>
		private static readonly string[] DEFAULT_INITIALS = new string[] { "LEX", "PJG", "SAT", "ROB", "IGO", "DER", "ARS", "JEF", "VEK", "VRA" };
		private static readonly string NAME_PREFIX = "hi.v2.name.";
		private static readonly string SCORE_PREFIX = "hi.v2.score.";
		/// <summary>
		/// The same key is passed to every SecurePlayerPrefs read and write in this class.
		/// </summary>
		private static readonly string KEY = "YOUR_SAVE_ENCRYPTION_KEY";

		public static HighScore[] GetHighScores()
		{
			InitDefaultsIfNecessary();
			HighScore[] scores = new HighScore[10];
			for (int i = 0; i < 10; i++)
			{
				scores[i] = new HighScore(GetInitialsAt(i), GetScoreAt(i));
			}
			return scores;
		}

		/// <summary>
		/// Writes scores.Length slots starting at 0, so an array longer than ten writes slots that
		/// GetHighScores never reads.
		/// </summary>
		public static void SetHighScores(HighScore[] scores) {
			for (int i = 0; i < scores.Length; i++) {
				SetScoreAt(i, scores[i].Score);
				SetInitialsAt(i, scores[i].Initials);
            }
		}

		/// <summary>
		/// True when the score is strictly greater than any stored score. Ties do not qualify: with
		/// the seeded defaults, 1000 is rejected and 1001 is accepted.
		/// </summary>
		public static bool IsHighScore(int score) {
			InitDefaultsIfNecessary();
			for (int i = 0; i < 10; i++)
			{
				if (score > GetScoreAt(i)) return true;
			}
			return false;
		}

		public static bool IsTopScore(int score) {
			InitDefaultsIfNecessary();
			// Slot 0 is the top entry, so matching the current best is not enough.
			return score > GetScoreAt(0);
		}

		public static void InsertHighScore(string initials, int score)
		{
			InitDefaultsIfNecessary();
			// The new entry takes the first slot it strictly beats. Against the defaults, 9500
			// beats slot 1 (9000): slots 1–8 shift to 2–9, the old slot 9 is lost, and 9500 is
			// written to slot 1. If no slot is beaten, nothing changes.
			for (int i = 0; i < 10; i++)
			{
				if (score > GetScoreAt(i))
				{
                    CopyDown(i);

					SetScoreAt(i, score);
					SetInitialsAt(i, initials);
					break;
				}
			}
		}

		private static int GetScoreAt(int idx)
		{
			return SecurePlayerPrefs.GetInt(SCORE_PREFIX + idx, 0, KEY);
		}

		private static string GetInitialsAt(int idx)
		{
			return SecurePlayerPrefs.GetString(NAME_PREFIX + idx, "", KEY);
		}

		private static void SetScoreAt(int idx, int score)
		{
			SecurePlayerPrefs.SetInt(SCORE_PREFIX + idx, score, KEY);
		}

		private static void SetInitialsAt(int idx, string initials)
		{
			SecurePlayerPrefs.SetString(NAME_PREFIX + idx, initials, KEY);
		}

        private static void CopyDown(int topIdx) {
            // Copying from slot 8 downward moves each slot before it is overwritten, and slot 9's
            // old value is discarded. With topIdx 9 the loop does not run.
            for (int i = 8; i >= topIdx; i--) {
                SetScoreAt(i + 1, GetScoreAt(i));
                SetInitialsAt(i + 1, GetInitialsAt(i));
            }
        }

		public static void InitDefaultsIfNecessary() {
			if (!HasEntries()) {
				InitDefaults();
			}
		}

		public static bool HasEntries() {
			return SecurePlayerPrefs.HasKey(NAME_PREFIX + "0");
		}

		/// <summary>
		/// Overwrites all ten V2 slots unconditionally. V1 keys are untouched, and V2 now counts as
		/// having entries, so a later migration will not happen.
		/// </summary>
		public static void InitDefaults() {
			// Draws from a copy so that RemoveAt does not alter DEFAULT_INITIALS.
			List<string> initials = new List<string>();
			initials.AddRange(DEFAULT_INITIALS);

			for (int i = 0; i < 10; i++)
			{
				// The integer Random.Range excludes its maximum, so idx always falls inside the
				// shrinking list.
				int idx = Random.Range(0, initials.Count);
				string choice = initials[idx];
				initials.RemoveAt(idx);

				SetInitialsAt(i, choice);
				// Slot 0 gets 10000, and each later slot gets 1000 less, down to 1000 in slot 9.
				SetScoreAt(i, (10000 - i * 1000));
			}
		}
	}
}
