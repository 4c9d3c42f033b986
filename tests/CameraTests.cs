/*
 * Drives a Session through console commands and checks the camera, the screen's orientation and
 * the main menu's other screens by parsing what look prints. Each test uses its own Session,
 * disposed when the test ends, and most call NewGame before touching the board. Cam pulls the
 * camera's position, its target's name and the target's position out of look's camera line with a
 * regular expression, and Distance and SideOf derive the zoom distance and the army nearest the
 * camera from that. Positions are compared as printed text, so two views count as equal when they
 * print the same.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The camera, the screen's orientation and the main menu's other screens
public class CameraTests
{
	/// <summary>
	/// Reads three consecutive regex groups, starting at group at, as x, y and z in the invariant
	/// culture.
	/// </summary>
	static Vector3 V(Match m, int at)
	{
		float F(int i) { return float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture); }
		return new Vector3(F(at), F(at + 1), F(at + 2));
	}

	// the camera's position, what it looks at and where that stands, as look prints them
	static (Vector3 at, string target, Vector3 targetAt) Cam(string screen)
	{
		// The line must include "looking at", which look prints only while an OrbitCam has a
		// target; otherwise the assertion fails and shows the whole screen.
		Match m = Regex.Match(screen, @"camera at \(([-\d.]+), ([-\d.]+), ([-\d.]+)\) looking at (\S+) \(([-\d.]+), ([-\d.]+), ([-\d.]+)\)");
		Assert.True(m.Success, screen);
		return (V(m, 1), m.Groups[4].Value, V(m, 5));
	}

	static float Distance(string screen)
	{
		var c = Cam(screen);
		return Vector3.Distance(c.at, c.targetAt);
	}

	// the army whose marker stands nearest the camera, on the ground
	static string SideOf(Vector3 camera)
	{
		// Only ground-plane distance counts; on a tie the army earlier in this list wins, since
		// OrderBy keeps the original order.
		return new[] { "White", "Black", "Grey" }.OrderBy(army =>
		{
			Vector3 d = GameObject.Find(army + "Marker").transform.position - camera;
			return d.x * d.x + d.z * d.z;
		}).First();
	}

	[Fact]
	public void ViewTurnsTheCameraToEachArmysSideThenBackToWhites()
	{
		using Session s = new Session();
		s.NewGame();
		string own = Cam(s.Look()).at.ToString();
		// Each click of View moves one side on: Black, then Grey, then White's first view again.
		var black = Cam(s.Run("click View", "look"));
		Assert.Equal("Black", SideOf(black.at));
		Assert.Equal("Center", black.target);
		Assert.Equal("Grey", SideOf(Cam(s.Run("click View", "look")).at));
		Assert.Equal(own, Cam(s.Run("click View", "look")).at.ToString());
	}

	// the view cycled onto Black while the turn passes to it, before any view was kept
	[Fact]
	public void ViewWhileTheTurnPassesComesBackToTheBoardsCentre()
	{
		using Session s = new Session();
		s.NewGame();
		string own = Cam(s.Look()).at.ToString();
		// The taps and Yes play White's move g6 to g10; "wait 0.8" runs 24 frames before View is
		// clicked.
		var view = Cam(s.Run("tap g6", "tap g10", "click Yes", "wait 0.8", "click View", "look"));
		Assert.Equal("Center", view.target);
		Assert.Equal(own, view.at.ToString());
	}

	[Fact]
	public void ADragFromAnEmptyTileOrOffTheBoardTurnsTheCameraAroundTheBoard()
	{
		using Session s = new Session();
		s.NewGame();
		var before = Cam(s.Look());
		string screen = s.Run("drag i12 k12", "look");
		var turned = Cam(screen);
		Assert.NotEqual(before.at.ToString(), turned.at.ToString());
		Assert.Equal("Center", turned.target);
		// Precision 0 compares the distance rounded to whole units: the drag turns the camera but
		// keeps it 25 units away.
		Assert.Equal(25f, Distance(screen), 0);
		Assert.DoesNotContain("CurrentlySelectedTile", screen);
		// "drag 5 5 105 5" moves 100 pixels along the bottom-left corner of the screen.
		Assert.NotEqual(turned.at.ToString(), Cam(s.Run("drag 5 5 105 5", "look")).at.ToString());
	}

	[Fact]
	public void APinchZoomsBetweenTheNearestAndFarthestDistances()
	{
		using Session s = new Session();
		s.NewGame();
		Assert.Equal(15f, Distance(s.Run("pinch 10", "look")), 0);
		// pinch 200 spreads the fingers from 200 to 400 pixels apart.
		Assert.Equal(5f, Distance(s.Run("pinch 200", "look")), 0);
		// fingers that start farther apart than 200 pixels and come together
		Assert.Equal(40f, Distance(s.Run("pinch -300", "look")), 0);
		Assert.Equal(30f, Distance(s.Run("pinch 10", "look")), 0);   // each pinch from its own spread
	}

	[Fact]
	public void ADoubleTapCentresTheCameraOnAPieceOrATileAndOffTheBoardOnCenter()
	{
		using Session s = new Session();
		s.NewGame();
		var piece = Cam(s.Run("doubletap g6", "look"));
		Assert.Equal("Pawn1", piece.target);
		Assert.Equal("(6.0, 0.0, 2.9)", piece.targetAt.ToString());
		Assert.Equal("Tilei12", Cam(s.Run("doubletap i12", "look")).target);
		Assert.Equal("Center", Cam(s.Run("doubletap 5 5", "look")).target);
	}

	[Fact]
	public void TurningTheDeviceResizesTheMainMenuAndTheGame()
	{
		using Session s = new Session();
		string screen = s.Run("orient portrait", "look");
		Assert.Contains("screen 800x1280 Portrait", screen);
		Assert.Contains("Button \"New game\" (285, 510, 240x84)", screen);
		s.Run("click New game", "click Play", "wait 5");
		// View sits at x 610 in portrait and 1090 in landscape: with a width of 180 it ends 10
		// pixels short of the right edge of both 800 and 1280.
		Assert.Contains("Button \"View\" (610, 10, 180x64)", s.Look());
		screen = s.Run("orient landscapeleft", "look");
		Assert.Contains("screen 1280x800 LandscapeLeft", screen);
		Assert.Contains("Button \"View\" (1090, 10, 180x64)", screen);
	}

	[Fact]
	public void RulesYesOpensTheRulesPageAndNoReturns()
	{
		using Session s = new Session();
		Assert.Contains("Box \"Open the rules page in your browser?\"", s.Run("click Rules", "look"));
		Assert.Contains("Button \"New game\"", s.Run("click No", "look"));
		// Printed holds all output so far, so this shows that No opened nothing.
		Assert.DoesNotContain("open url", s.Printed);
		string printed = s.Run("click Rules", "click Yes", "look");
		Assert.Contains("open url: http://www.boardgame-rules.example/rules.html", printed);
		Assert.Contains("Button \"New game\"", printed);
	}

	[Fact]
	public void CreditsShowTheirTextsScrollByADragAndBackReturns()
	{
		using Session s = new Session();
		string screen = s.Run("click CreditsButton", "look");
		Assert.Contains("Box \"Credits\"", screen);
		Assert.Contains("ScrollView \"0\" (440, 150, 440x460)", screen);
		Assert.Contains("Label \"Three-player chess\n", screen);
		Assert.Contains("Label \"Thanks to all our players\n", screen);
		// a finger moving up 200 pixels inside the box scrolls the texts up as much
		screen = s.Run("drag 640 300 640 500", "look");
		Assert.Contains("ScrollView \"200\"", screen);
		Assert.Matches("Label \"Three-player chess\n[^\"]*\" \\(440, -50,", screen);
		Assert.Contains("Button \"New game\"", s.Run("click Back", "look"));
	}

	[Fact]
	public void QuitEndsTheProgram()
	{
		using Session s = new Session();
		Assert.Contains("the game quit", s.Run("click Quit"));
		Assert.True(Player.quit);
	}

	[Fact]
	public void TheMainMenusModelTurns()
	{
		using Session s = new Session();
		int Turned(string screen) { return int.Parse(Regex.Match(screen, @"menu model turned (\d+) degrees").Groups[1].Value); }
		int before = Turned(s.Look());
		// "wait 1" runs 30 frames, in which the model turns 10 degrees.
		Assert.Equal(before + 10, Turned(s.Run("wait 1", "look")));
		MenuBGModel model = Session.Find<MenuBGModel>();
		model.transform.rotation = Quaternion.Euler(20, 0, 0);   // a model placed tilted keeps its tilt
		s.Run("wait 1");
		// The tilt is checked to one decimal place.
		Assert.Equal(20f, model.transform.eulerAngles.x, 1);
	}

	[Fact]
	public void TheLoadingCubeShowsWhileTheTurnIsComputedAndGoesWhenItEnds()
	{
		using Session s = new Session();
		s.NewGame();
		Assert.DoesNotContain("loading cube shown", s.Look());
		string screen = s.Run("tap g6", "tap g10", "click Yes", "look");
		Assert.Contains("loading cube shown", screen);
		Assert.DoesNotContain("blinking marker", screen);
		// "wait 15" runs 450 frames, enough for the turn to finish.
		screen = s.Run("wait 15", "look");
		Assert.DoesNotContain("loading cube shown", screen);
		Assert.Contains("blinking marker: WhiteMarker", screen);
	}

	[Fact]
	public void TheLastMoveIndicatorsAndTheBlinkingMarkerFollowTheMoves()
	{
		using Session s = new Session();
		s.BuyFullVersion();
		s.NewGame(E_GameMode.FirstBlood, false, false, false);
		string screen = s.Look();
		Assert.Contains("blinking marker: WhiteMarker", screen);
		Assert.DoesNotContain("last move indicator", screen);
		screen = s.Run("tap g6", "tap g10", "click Yes", "wait 2", "look");
		Assert.Contains("blinking marker: BlackMarker", screen);
		Assert.Contains("last move indicator: g6 to g10", screen);
		screen = s.Run("tap p17", "tap n15", "click Yes", "wait 2", "look");
		Assert.Contains("blinking marker: GreyMarker", screen);
		Assert.DoesNotContain("blinking marker: BlackMarker", screen);
		Assert.Contains("last move indicator: g6 to g10", screen);
		Assert.Contains("last move indicator: p17 to n15", screen);
	}

	[Fact]
	public void LookShowsTheFps()
	{
		using Session s = new Session();
		s.NewGame();
		// Every frame advances game time by exactly 1/30 s, so the reading has no jitter.
		Assert.Contains("FPS 30.00", s.Look());
	}
}
