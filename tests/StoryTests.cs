/*
 * Loads the prologue and epilogue story scenes through Stages.Story and steps time to check
 * several things. These are when frames and captions appear, which scene is asked for next, how a
 * touch is handled, and how an optional rating notice comes before the story.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StoryTests
{
    static StoryFrames Load(string scene, RateScreen notice = RateScreen.None)
    {
        StoryFrames story = null;
        Stages.Fresh(new Dictionary<string, System.Action> { [scene] = () => story = Stages.Story() });
        // The notice setting lives on the shared static Immortal object, so it is edited in prefab
        // mode and any test that changes it must reset it.
        using (Host.Prefab()) Stages.Immortal.GetComponent<Common>().rateScreen = notice;
        Host.LoadScene(scene);
        return story;
    }

    [Fact]
    public void ThePrologueScrollsEachFrameWithItsCaptionThenGoesToTheMenu()
    {
        var story = Load("prologue");
        Host.Run(0.2f);
        // With no notice, the assigned rate screen is already destroyed, which Unity's bool
        // conversion reports as false.
        Assert.False(story.rateScreen);
        Host.Run(3.2f);
        Assert.True(story.frames[0].frame.renderer.enabled);
        Assert.Equal(Common.perks.texts[27].description, Stages.Description);
        Host.Run(1.2f);
        Assert.Equal(Common.perks.texts[28].description, Stages.Description);
        // The frame's uv has scrolled by about its 0.5 offset.
        Assert.InRange(story.frames[0].frame.GetComponent<MeshFilter>().mesh.uv[0].x, 0.45f, 0.55f);
        Host.Run(4.5f);
        Assert.Equal(new[] { "prologue", "menu" }, Stages.Asked);
    }

    [Fact]
    public void ATouchSkipsThePrologueButNotTheEpilogueWhichEndsAtTheScores()
    {
        Load("prologue");
        Host.Run(0.5f);
        Input.SetTouches(new Vector2(100, 100));
        Host.Run(1.5f);
        Assert.Equal(new[] { "prologue", "menu" }, Stages.Asked);

        Load("epilogue");
        Host.Run(0.5f);
        Input.SetTouches(new Vector2(100, 100));
        // The touch is held for 3.6 seconds, yet the epilogue still shows its caption instead of
        // skipping ahead.
        Host.Run(3.6f);
        Input.SetTouches();
        Assert.Equal(Common.perks.texts[38].description, Stages.Description);
        Host.Run(6f);
        Assert.Equal(new[] { "epilogue", "score" }, Stages.Asked);
        Assert.Equal(1, PlayerPrefs.GetInt("g_newScore"));
    }

    [Fact]
    public void TheRatingNoticeShowsFirstAndThenFadesBeforeTheStory()
    {
        var story = Load("prologue", RateScreen.KoreanGRB);
        Host.Run(3f);
        Assert.True(story.rateScreen.renderer.enabled);
        Assert.False(story.frames[0].frame.renderer.enabled);
        Host.Run(1.6f);
        Assert.False(story.rateScreen.renderer.enabled);
        Host.Run(3.2f);
        Assert.True(story.frames[0].frame.renderer.enabled);
        // Restores the shared notice so that later story tests see none.
        using (Host.Prefab()) Stages.Immortal.GetComponent<Common>().rateScreen = RateScreen.None;
    }
}
