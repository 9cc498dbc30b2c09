/*
 * Exercises the game's support library on its own: object pools, 2D ray and segment crossing,
 * polygon containment, a real-time timer and the rating prompt's counters. Tests that touch the
 * engine start from Fresh.World so earlier tests leave nothing behind; the geometry tests need no
 * world.
 */
using System;
using RENROREX;
using RENROREX.Algorithm2D;
using RENROREX.Primitives;
using UnityEngine;
using Xunit;

public class LibraryTest
{
	[Fact]
	public void PoolsHandOutTheirCopiesUntilTheyRunOut()
	{
		Fresh.World();
		GameObject template = new GameObject("template");
		GameObject parent = new GameObject("parent");

		// With room for two copies, the third Acquire gets null, and a released copy is the next
		// one handed out.
		ObjectPool<GameObject> pool = new ObjectPool<GameObject>(template, 2);
		GameObject first = pool.Acquire();
		Assert.Equal("template(Clone)", first.name);
		Assert.NotSame(first, pool.Acquire());
		Assert.Null(pool.Acquire());
		pool.Release(first);
		Assert.Same(first, pool.Acquire());
		pool.Dispose();
		// A destroyed object only goes away at the end of a frame, so one frame runs before
		// Unity's overloaded == reports first as null.
		Player.Frame();
		Assert.True(first == null);

		GameObjectPool objects = new GameObjectPool(template, 1);
		// Acquire with a parent activates the copy and hangs it under that parent; with capacity 1
		// the next Acquire is null until the copy is released.
		GameObject copy = objects.Acquire(parent);
		Assert.True(copy.activeSelf);
		Assert.Same(parent.transform, copy.transform.parent);
		Assert.Null(objects.Acquire());
		objects.Release(copy);
		Assert.Equal(Vector3.one, objects.Acquire(Vector3.one, Quaternion.identity).transform.position);
	}

	[Fact]
	public void RaysAndSegmentsMeetWhereTheyCross()
	{
		Vector2 hit;
		Line2D wall = Line2D.FromPoints(2f, -1f, 2f, 1f);

		// The ray from (0, 0.5) along +x meets the wall x = 2 at (2, 0.5); along -x it never
		// reaches the wall, and at y = 3 it passes beyond the segment's end at y = 1.
		Assert.True(LineLineIntersection.Intersect(new Vector2(0f, 0.5f), new Vector2(1f, 0f), wall, out hit));
		Assert.Equal(new Vector2(2f, 0.5f), hit);
		Assert.False(LineLineIntersection.Intersect(new Vector2(0f, 0.5f), new Vector2(-1f, 0f), wall, out hit));
		Assert.False(LineLineIntersection.Intersect(new Vector2(0f, 3f), new Vector2(1f, 0f), (PolygonEdge2D)wall, out hit));
		// Straight up, and behind.
		PolygonEdge2D floor = new PolygonEdge2D(new Vector2(-1f, 2f), new Vector2(1f, 2f));
		Assert.True(LineLineIntersection.Intersect(Vector2.zero, Vector2.up, floor, out hit));
		Assert.Equal(new Vector2(0f, 2f), hit);
		Assert.False(LineLineIntersection.Intersect(new Vector2(0f, 3f), Vector2.up, floor, out hit));
		// A segment read as a ray reaches past its end; a parallel one never meets.
		Assert.True(LineLineIntersection.Intersect(Vector2.zero, new Vector2(1f, 0f), wall.A, wall.B, out hit));
		Assert.False(LineLineIntersection.Intersect(Vector2.zero, new Vector2(0f, 1f), wall.A, wall.B, out hit));

		Assert.True(wall.IsPointLeft(new Vector2(3f, 0f)));
		Assert.False(((PolygonEdge2D)wall).IsPointLeft(new Vector2(1f, 0f)));
	}

	[Fact]
	public void APolygonTellsInsideFromOutside()
	{
		// An L shape, with its notch at the top right.
		Polygon2D shape = new Polygon2D(new Vector2[] { new Vector2(0f, 0f), new Vector2(4f, 0f), new Vector2(4f, 2f), new Vector2(2f, 2f), new Vector2(2f, 4f), new Vector2(0f, 4f) });

		// (1, 3) lies in the upper arm, (3, 1) in the lower right arm, (3, 3) in the notch and
		// (-1, 1) left of the shape.
		Assert.True(shape.IsPointInside(new Vector2(1f, 3f)));
		Assert.True(shape.IsPointInside(new Vector2(3f, 1f)));
		Assert.False(shape.IsPointInside(new Vector2(3f, 3f)));
		Assert.False(shape.IsPointInside(new Vector2(-1f, 1f)));
		// Six corners give six edges, the last closing the ring from (0, 4) back to (0, 0).
		Assert.Equal(6, shape.Edges.Length);
		Assert.Equal(new Vector2(0f, 0f), shape.Edges[5].B);
	}

	[Fact]
	public void AGuiTimerGivesTheRealTimeSinceItWasLastRead()
	{
		Fresh.World();
		GuiTimer timer = new GuiTimer();
		// With time scale 0 the game clock stands still, so a delta of about 1 after a one second
		// run shows the timer follows real time; reading Delta restarts the count.
		Time.timeScale = 0f;
		Player.Run(1f);

		Assert.Equal(1f, timer.Delta, 2);
		Assert.Equal(0f, timer.Delta);
		Player.Run(0.5f);
		timer.Reset();
		Assert.Equal(0f, timer.Delta);
	}

	[Fact]
	public void TheRatingQuestionWaitsForItsDaysEventsAndReminder()
	{
		Fresh.World();
		int asked = 0;
		Appirater.Init();
		Appirater.SetDaysUntilPrompt(2);
		Appirater.SetSignificantEventsUntilPrompt(2);
		Appirater.SetTimeBeforeReminding(1);
		Appirater.DidOptToRemindLater += () => asked++;

		// Both events are reached, but the first use date is now, short of the 2 days, so no
		// question is open.
		Appirater.AppLaunched();
		Appirater.UserDidSignificantEvent(true);
		Appirater.UserDidSignificantEvent(true);
		Assert.False(Appirater.Answer("later"));

		PlayerPrefs.SetString("AppiraterFirstUseDate", DateTime.Now.AddDays(-2).Ticks.ToString());
		Appirater.UserDidSignificantEvent(false);
		Assert.False(Appirater.Answer("later"));
		// The recorded event asked nothing; coming to the foreground with first use 2 days back
		// does, and answering later fires DidOptToRemindLater. The next foreground waits until the
		// reminder date is set 1 day back.
		Appirater.AppEnteredForeground();
		Assert.True(Appirater.Answer("later"));
		Assert.Equal(1, asked);
		Appirater.AppEnteredForeground();
		Assert.False(Appirater.Answer("later"));

		PlayerPrefs.SetString("AppiraterReminderRequestDate", DateTime.Now.AddDays(-1).Ticks.ToString());
		Appirater.AppEnteredForeground();
		Assert.True(Appirater.Answer("later"));
		Assert.Equal(2, asked);
	}
}
