/*
 * Drives the runtime level editor end to end through the host's text input lines and checks the
 * one-line text that HostGame.Status returns. Each test boots afresh through OpenEditor, which
 * also resets the shared exception counter that the boot log callback increments, so the count
 * covers only the current test. Clicks and drags are given as screen points projected from world
 * points by the main camera. In the status, undo=a/b reads as undo steps, then redo steps: a
 * delete gives 1/0, and Ctrl+Z turns it into 0/1.
 */
using System.Globalization;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The runtime level editor in the edit scene, driven by the host's input lines.
	public class EditorTests
	{
		// Exceptions the engine logged since the editor was opened.
		static int errors;

		// Boots, loads the edit scene (build index 4) from the console and lets the editor start.
		static string OpenEditor()
		{
			errors = 0;
			// Any logged line containing [Exception] counts, and this callback is the only writer
			// of errors.
			Start.Boot(null, line => { if (line.Contains("[Exception]")) errors++; });
			// Escape opens the console, the typed load line runs, and the second Escape hides the
			// console again; the wait gives the scene time to load and the editor time to start.
			Start.Run("key Escape", "type load 4", "key Escape", "wait 2s");
			string status = HostGame.Status();
			Assert.Contains("scene=EditLevel", status);
			return status;
		}

		// The screen point of a world point, for click and drag lines.
		static string At(float x, float y)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));
			// Invariant culture keeps a dot as the decimal separator whatever the machine's
			// locale, so the two numbers parse the same everywhere; at most three decimals are
			// written, so 640 stays 640.
			return p.x.ToString("0.###", CultureInfo.InvariantCulture) + " " + p.y.ToString("0.###", CultureInfo.InvariantCulture);
		}

		// Outline point k of the scene's Circle(20, 16) planet.
		static Vector2 Point(int k)
		{
			// The later assertions fix the layout: undoing a drag of Point(6) expects
			// (-14.1,14.1), and the three top points are k = 3, 4 and 5.
			return Build.Circle(20f, 16)[k];
		}

		static string At(Vector2 p)
		{
			return At(p.x, p.y);
		}

		static bool ColliderHas(Vector2 p)
		{
			PolygonCollider2D c = GameObject.Find("Planet").GetComponent<PolygonCollider2D>();
			// Every path is searched, and a point matches within 0.05 world units, which absorbs
			// float rounding.
			return Enumerable.Range(0, c.pathCount).SelectMany(i => c.GetPath(i)).Any(q => (q - p).magnitude < 0.05f);
		}

		// Selects the planet with a click and turns part editing on.
		static void EditParts()
		{
			OpenEditor();
			// The point (0, 12) lies inside the planet, so the click hits it; the button then
			// switches to part editing.
			Start.Run("click " + At(0f, 12f), "button SubObjectButton");
			Assert.Contains(" ed=SubObjectWorldEditor sel=[Planet(0.0,0.0)]", HostGame.Status());
		}

		[Fact]
		public void OpeningTheEditorLetsPlayerAndLanderGoOfTheirParents()
		{
			Assert.Contains(" ed=ObjectEditor sel=[] undo=0/0 Planet=16pts collider=1x16", OpenEditor());
			Start.Run("wait 3s");
			Assert.Contains(" parent=- ", HostGame.Status());
			Assert.Null(GameManager.Instance.lander.transform.parent);
		}

		[Fact]
		public void ClickSelectsAndDeleteIsUndoneAndRedone()
		{
			OpenEditor();
			Start.Run("click " + At(0f, 12f));
			Assert.Contains("sel=[Planet(0.0,0.0)] undo=0/0 Planet=16pts", HostGame.Status());
			Start.Run("button DeleteButton");
			Assert.Contains("sel=[] undo=1/0", HostGame.Status());
			Assert.DoesNotContain("Planet=", HostGame.Status());
			Start.Run("key LeftControl+Z");
			Assert.Contains("sel=[Planet(0.0,0.0)] undo=0/1 Planet=16pts collider=1x16", HostGame.Status());
			Start.Run("key LeftControl+Y");
			Assert.Contains("sel=[] undo=1/0", HostGame.Status());
			Assert.DoesNotContain("Planet=", HostGame.Status());
			Start.Run("key LeftControl+Z");
			Assert.Contains("sel=[Planet(0.0,0.0)] undo=0/1 Planet=16pts", HostGame.Status());
		}

		[Fact]
		public void NewSceneEmptiesTheLevelAndOpenSceneLoadsItAgain()
		{
			OpenEditor();
			Start.Run("click " + At(0f, 12f), "button NewSceneButton");
			Assert.Contains("sel=[] undo=0/0", HostGame.Status());
			Assert.DoesNotContain("Planet=", HostGame.Status());
			Start.Run("button OpenSceneButton", "wait 30");
			Assert.Contains("scene=EditLevel", HostGame.Status());
			Assert.Contains(" ed=ObjectEditor sel=[] undo=0/0 Planet=16pts collider=1x16", HostGame.Status());
		}

		[Fact]
		public void DraggingAPointIsUndoneRedoneAndRebuildsThePlanet()
		{
			EditParts();
			Vector2 from = Point(6), to = new Vector2(-16f, 17f);
			Start.Run("drag " + At(from) + " " + At(to));
			Assert.Contains("sel=[PolygonPoint(-16.0,17.0)] undo=1/0 Planet=16pts", HostGame.Status());
			Start.Run("key LeftControl+Z");
			Assert.Contains("sel=[PolygonPoint(-14.1,14.1)] undo=0/1 Planet=16pts", HostGame.Status());
			Start.Run("key LeftControl+Y");
			Assert.Contains("sel=[PolygonPoint(-16.0,17.0)] undo=1/0", HostGame.Status());
			// The collider is not rebuilt while the parts are being edited; leaving part editing
			// with the next button press rebuilds it, as the following assertions show.
			Assert.False(ColliderHas(to));
			World world = Object.FindObjectOfType<World>();
			// This count is taken before the rebuild so that it can be compared with the count
			// after it.
			int flowers = world.areaCount;
			Start.Run("button SubObjectButton");
			// Leaving part editing resets the history to 0/0 and reports polygonDatas as modified.
			Assert.Contains(" ed=ObjectEditor sel=[Planet(0.0,0.0)] undo=0/0 Planet=16pts collider=1x16 modified=[polygonDatas]", HostGame.Status());
			Assert.True(ColliderHas(to));
			Assert.False(ColliderHas(from));
			// The rebuilt map counts its own flowered cells only.
			Assert.Equal(flowers, world.areaCount);
			// While the parts were edited the planet showed its fill alone, and the flowers went on without errors.
			Assert.Equal(0, errors);
		}

		[Fact]
		public void ClickingAnEdgeMiddleAddsAPointThatUndoRemoves()
		{
			EditParts();
			// The midpoint of the edge from point 4 to point 5 is not yet a point, so clicking it
			// inserts one and 16 points become 17.
			Vector2 middle = (Point(4) + Point(5)) / 2f;
			Start.Run("click " + At(middle));
			Assert.Contains("undo=1/0 Planet=17pts", HostGame.Status());
			Assert.Contains("sel=[PolygonPoint(" + HostGame.V(middle).Substring(1), HostGame.Status());
			Start.Run("key LeftControl+Z");
			Assert.Contains("undo=0/1 Planet=16pts", HostGame.Status());
			Start.Run("key LeftControl+Y");
			Assert.Contains("undo=1/0 Planet=17pts", HostGame.Status());
			Start.Run("button SubObjectButton");
			Assert.Contains(" ed=ObjectEditor sel=[Planet(0.0,0.0)] undo=0/0 Planet=17pts collider=1x17", HostGame.Status());
			Assert.True(ColliderHas(middle));
		}

		[Fact]
		public void DeletingPointsIsUndoneRedoneAndRebuildsThePlanet()
		{
			EditParts();
			// A rectangle from empty sky over the three top points (k = 3, 4, 5).
			Start.Run("drag " + At(-9f, 22f) + " " + At(9f, 17.9f));
			Assert.Contains("Planet=16pts", HostGame.Status());
			// Splitting the selection text on PolygonPoint gives one more piece than there are
			// occurrences, so minus one is the number of selected points.
			Assert.Equal(3, HostGame.Status().Split(" sel=[")[1].Split(']')[0].Split("PolygonPoint").Length - 1);
			Start.Run("button DeleteButton");
			// Deleting three of the 16 points leaves 13, and the selection becomes empty.
			Assert.Contains("sel=[] undo=1/0 Planet=13pts", HostGame.Status());
			Start.Run("key LeftControl+Z");
			Assert.Contains("undo=0/1 Planet=16pts", HostGame.Status());
			Start.Run("key LeftControl+Y");
			Assert.Contains("sel=[] undo=1/0 Planet=13pts", HostGame.Status());
			Start.Run("button SubObjectButton");
			Assert.Contains(" ed=ObjectEditor sel=[Planet(0.0,0.0)] undo=0/0 Planet=13pts collider=1x13", HostGame.Status());
			Assert.False(ColliderHas(Point(4)));
		}
	}
}
