/*
 * Checks the free version's limits and the purchase flow by reading look's output and the
 * isFreeVersion pref, where 1 marks the free version and 0 the full one. IABAndroid answers every
 * purchase unpaid unless a test sets answersPaid, so most purchases here end in an error box. A
 * cancel is played by setting the listener's flag directly.
 */
using UnityEngine;
using Xunit;

public class FreeVersionTests
{
	[Fact]
	public void BuyingEndsInTheErrorBoxAndTheGameStaysFree()
	{
		using Session s = new Session();
		Assert.Contains("Box \"Purchase error.\"", s.Run("click Buy the full version", "look"));
		Assert.Contains("Button \"Buy the full version\"", s.Run("click Back", "look"));
		Assert.Equal(1, PlayerPrefs.GetInt("isFreeVersion"));
	}

	[Fact]
	public void APaidPurchaseMakesTheGameFullToTheNextRun()
	{
		using Session s = new Session();
		s.BuyFullVersion();
		Assert.Equal(0, PlayerPrefs.GetInt("isFreeVersion"));
		s.Restart();
		string screen = s.Look();
		Assert.DoesNotContain("Buy the full version", screen);
		Assert.DoesNotContain(" grey", s.Run("click New game", "look"));
	}

	[Fact]
	public void RestoreFailsUnpaidAndThePromptShowsOnlyOnTheFirstRun()
	{
		using Session s = new Session(pastFirstRun: false);
		Assert.Contains("Restoring failed.", s.Run("click Restore", "look"));
		Assert.Contains("Button \"New game\"", s.Run("click OK", "look"));
		Assert.Equal(1, PlayerPrefs.GetInt("isFreeVersion"));
		s.Restart();
		Assert.DoesNotContain("restore an earlier purchase", s.Look());
	}

	[Fact]
	public void TheTrialEndsAfterTenMinutesOfAFreeGame()
	{
		using Session s = new Session();
		s.NewGame();
		// "wait 590" runs 17700 frames, just under ten minutes; the next 15 seconds cross the
		// 600-second mark.
		Assert.DoesNotContain("trial is over", s.Run("wait 590", "look"));
		string screen = s.Run("wait 15", "look");
		Assert.Contains("trial is over", screen);
		Assert.Contains("Purchase error.", s.Run("click Buy", "look"));
		Assert.Contains("trial is over", s.Run("click Back", "look"));
		Assert.Contains("Button \"New game\"", s.Run("click Main menu", "look"));
	}

	[Fact]
	public void BuyingAtTheTrialsEndGoesOnWithTheFullGame()
	{
		using Session s = new Session();
		s.NewGame();
		s.Run("wait 605");
		// From here on the billing plugin answers paid, so the Buy click below succeeds.
		IABAndroid.answersPaid = true;
		Assert.DoesNotContain("trial is over", s.Run("click Buy", "wait 1", "look"));
		// "g8 ValidTile" shows the board offering moves again.
		Assert.Contains("g8 ValidTile", s.Run("tap g6", "look"));
	}

	[Fact]
	public void AFullGameHasNoTrial()
	{
		using Session s = new Session();
		s.BuyFullVersion();
		s.NewGame(E_GameMode.FirstBlood, false, true, true);
		// 620 seconds is past the point where a free game's trial ends.
		Assert.DoesNotContain("trial is over", s.Run("wait 620", "look"));
	}

	[Fact]
	public void AFreeGameIsFirstBloodAgainstTwoEasyAIs()
	{
		using Session s = new Session();
		s.Run("click New game", "click Last man standing");
		s.ClickNth("Human", 1);
		s.ClickNth("Human", 2);
		GameLogic game = s.NewGame();
		Assert.Equal(E_GameMode.FirstBlood, game.gameMode);
		Assert.Equal(2, game.nbAIPlayers);
		Assert.Equal(0, game.difficulty);
		Assert.True(game.soloGame);
	}

	[Fact]
	public void ACancelledPurchaseLeavesTheGameFree()
	{
		using Session s = new Session();
		// Setting the flag by hand plays the plugin's cancel answer; "wait 0.1" rounds to 3
		// frames.
		Session.Find<IABAndroidEventListener>().purchaseCancelled = true;
		Assert.Contains("Purchase cancelled.", s.Run("wait 0.1", "look"));
		s.Run("click OK");
		Assert.Equal(1, PlayerPrefs.GetInt("isFreeVersion"));

		s.NewGame();
		Session.Find<IABAndroidEventListener>().purchaseCancelled = true;
		Assert.Contains("Purchase cancelled.", s.Run("wait 0.1", "look"));
		Assert.Contains("Button \"Menu\"", s.Run("click OK", "look"));
	}
}
