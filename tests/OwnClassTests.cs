/*
 * Round-trips every csUserData field through csSaveLoad, checks that an unreadable save loads as
 * not valid, and runs csGlobal's finger registration, csBloodController's fade and mode timing and
 * GLeaderboard's score submission.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The game's own classes that the first commit used without holding.</summary>
public class OwnClassTests : SceneTest
{
	[Fact]
	public void SaveAndLoadKeepEveryField()
	{
		// With no file yet, loading still yields a valid record at full health.
		Assert.True(Saved().fValiable);
		Assert.Equal(1f, Saved().Health);
		csUserData u = new csUserData { Name = "ann", Password = "pw", Score = 1234.5f, Health = 0.25f, RemainScore = 300,
			CurrentScore = 12.34, LastUpdateScore = 7, Reserve1 = 1, LevelMark = 2, BusType = 1, Licence = 3, BlackMarks = 4,
			RemainBlackMarks = 19, LastUpdateLicence = 5, LastMaxLicence = 6, LastExperience = 18 };
		new csSaveLoad().CreateXML(u);
		// The name is not stored as plain text in GameData.xml, yet every field reads back equal.
		Assert.DoesNotContain("ann", File.ReadAllText(Path.Combine(SaveFolder, "GameData.xml")));

		csUserData back = Saved();
		Assert.True(back.fValiable);
		Assert.Equal(new object[] { "ann", "pw", 1234.5f, 0.25f, 300f, 12.34, 7f, 1, 2, 1, 3, 4, 19, 5, 6, 18 },
			new object[] { back.Name, back.Password, back.Score, back.Health, back.RemainScore, back.CurrentScore, back.LastUpdateScore,
				back.Reserve1, back.LevelMark, back.BusType, back.Licence, back.BlackMarks, back.RemainBlackMarks,
				back.LastUpdateLicence, back.LastMaxLicence, back.LastExperience });
	}

	[Fact]
	public void AnUnreadableSaveFileIsNotValid()
	{
		Directory.CreateDirectory(SaveFolder);
		File.WriteAllText(Path.Combine(SaveFolder, "GameData.xml"), "<?xml version=\"1.0\"?><GameItems><Data1>***</Data1></GameItems>");
		Assert.False(Saved().fValiable);
	}

	[Fact]
	public void FingersAreOwnedByOneControlAtATime()
	{
		csGlobal g = new GameObject("bus").AddComponent<csGlobal>();
		// All four ids start free at -1. The motor takes finger 0, a held control asked again
		// answers -2, and other controls get -1 for a finger owned elsewhere; free fingers 2 and 3
		// go to the views.
		g.HandleId = g.MotorId = g.TopViewId = g.HeadViewId = -1;
		g.MotorId = g.Reg_MotorId(0);
		Assert.Equal(0, g.MotorId);
		Assert.Equal(-2, g.Reg_MotorId(1));
		Assert.Equal(-1, g.Reg_HandleId(0));
		Assert.Equal(-1, g.Reg_TopViewId(0));
		Assert.Equal(-1, g.Reg_HeadViewId(0));
		g.HandleId = g.Reg_HandleId(1);
		Assert.Equal(1, g.HandleId);
		Assert.Equal(-2, g.Reg_HandleId(2));
		Assert.Equal(-1, g.Reg_TopViewId(1));
		Assert.Equal(2, g.Reg_TopViewId(2));
		Assert.Equal(3, g.Reg_HeadViewId(3));
	}

	[Fact]
	public void TheBloodFlashFadesAndTheModeChangeWaitsForFullRed()
	{
		csBloodController blood = new GameObject("bus").AddComponent<csBloodController>();
		// Dangerous, a black mark and Dangerous again leave alpha 1, about 0.5 after half a second
		// and 0 after another second.
		blood.InitStart();
		blood.Dangerous();
		blood.BlackMarkUp();
		blood.Dangerous();
		Assert.Equal(1f, blood.BloodAlpha);
		Scenes.Run(0.5f);
		Assert.Equal(0.5f, blood.BloodAlpha, 2);
		Scenes.Run(1f);
		Assert.Equal(0f, blood.BloodAlpha);

		// After ChangeMode, fCanChange is false at 0.5 s, true at 1.1 s and false again by 2.3 s,
		// with alpha back at 0.
		blood.ChangeMode();
		Scenes.Run(0.5f);
		Assert.False(blood.fCanChange);
		Scenes.Run(0.6f);
		Assert.True(blood.fCanChange);
		Scenes.Run(1.2f);
		Assert.False(blood.fCanChange);
		Assert.Equal(0f, blood.BloodAlpha);
	}

	[Fact]
	public void TheLeaderboardAnswersThroughTheCallback()
	{
		// The callback answers at once, so processing is over and Social.scores holds 201234 under
		// the level 2 id.
		GLeaderboard.SubmitScore(ConstValue.GetLeaderboardID(2), 201234);
		Assert.False(GLeaderboard.fProcessing);
		Assert.True(GLeaderboard.fProcessSuccess);
		Assert.Equal(201234, Social.scores[ConstValue.GetLeaderboardID(2)]);
	}
}
