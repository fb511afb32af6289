/*
 * Checks that UI layouts follow the screen shape: saved rect parameters and paired elements switch
 * between portrait and landscape, and a square screen keeps whatever is current. A header is
 * nudged down only on a given device model at a given size. Each orientation change is driven by
 * setting the screen size and running a frame.
 */
using CALDEZO.Tests;
using NUnit.Framework;
using UnityEngine;

public class LayoutTests : EngineTest
{
    /// <summary>
    /// Records the portrait position and then the landscape one into the keeper's private fields,
    /// and finally leaves the rect at a third position. The test can then tell when either saved
    /// layout is applied.
    /// </summary>
    static RectTransform Panel(Vector2 portrait, Vector2 landscape, Vector2 now)
    {
        RectTransform rect = null;
        Engine.Build(() =>
        {
            rect = (RectTransform)new GameObject("Panel", typeof(RectTransform)).transform;
            var keeper = rect.gameObject.AddComponent<RectTransformOrientationStateKeeper>();
            rect.anchoredPosition = portrait;
            keeper.SetPrivateField(new RectTransformParameters(rect), "portraitParameters");
            rect.anchoredPosition = landscape;
            keeper.SetPrivateField(new RectTransformParameters(rect), "landscapeParameters");
            rect.anchoredPosition = now;
        });
        return rect;
    }

    [Test]
    public void J22_SavedLayoutsSwitchWithTheScreen()
    {
        var rect = Panel(new Vector2(0, -50), new Vector2(200, 0), new Vector2(10, 10));
        Engine.Frames(2);
        // Two frames without a screen change leave the third position in place.
        Assert.That(rect.anchoredPosition, Is.EqualTo(new Vector2(10, 10)), "nothing is applied before the first change");

        // A width greater than the height counts as landscape and applies the saved (200, 0).
        // Turning the screen back applies (0, -50).
        Engine.SetScreen(1920, 1080);
        Engine.Frames(1);
        Assert.That(rect.anchoredPosition, Is.EqualTo(new Vector2(200, 0)));

        Engine.SetScreen(1080, 1920);
        Engine.Frames(1);
        Assert.That(rect.anchoredPosition, Is.EqualTo(new Vector2(0, -50)));
    }

    [Test]
    public void SquareScreenKeepsTheCurrentLayout()
    {
        var rect = Panel(new Vector2(0, -50), new Vector2(200, 0), new Vector2(10, 10));
        Engine.Frames(1);
        Engine.SetScreen(1000, 1000);
        Engine.Frames(1);
        // Equal width and height report Square, and the layout from before stays.
        Assert.That(DisplayOrientation.CurrentDisplayOrientation, Is.EqualTo(DisplayOrientation.DisplayOrientations.Square));
        Assert.That(rect.anchoredPosition, Is.EqualTo(new Vector2(10, 10)));
    }

    [Test]
    public void PortraitAndLandscapeElementsSwitch()
    {
        GameObject portrait = null, landscape = null;
        Engine.Build(() =>
        {
            portrait = new GameObject("Portrait");
            landscape = new GameObject("Landscape");
            Make<UIElementOrientationToggler>().elementCouples = new[]
            {
                new UIElementOrientationToggler.UIElementCouple { portraitElement = portrait, landscapeElement = landscape }
            };
        });
        Engine.Frames(1);
        // On the starting screen the portrait element is the one switched on after the first
        // frame.
        Assert.That(portrait.activeSelf && !landscape.activeSelf);
        Engine.SetScreen(1920, 1080);
        Engine.Frames(1);
        Assert.That(!portrait.activeSelf && landscape.activeSelf);
        Engine.SetScreen(1000, 1000);
        Engine.Frames(1);
        Assert.That(!portrait.activeSelf && landscape.activeSelf, "square changes nothing");
    }

    /// <summary>
    /// At 1125 by 2436 only iPhone10,3 moves down by the 30 units. Pixel 4 at the same size stays
    /// at 0, and so does iPhone8,1 at 750 by 1334.
    /// </summary>
    [TestCase("iPhone10,3", 1125, 2436, -30)]
    [TestCase("Pixel 4", 1125, 2436, 0)]
    [TestCase("iPhone8,1", 750, 1334, 0)]
    public void OnlyTallIPhonesNudgeDown(string model, int width, int height, float expectedY)
    {
        Engine.SetDevice(model, "device-1");
        Engine.SetScreen(width, height);
        RectTransform rect = null;
        Engine.Build(() =>
        {
            rect = (RectTransform)new GameObject("Header", typeof(RectTransform)).transform;
            var res = rect.gameObject.AddComponent<iPhoneXRes>();
            res.SetPrivateField(rect, "rect");
            res.SetPrivateField(30f, "nudgeDownBy");
        });
        // The nudge has to be in place within the first three frames.
        Engine.Frames(3);
        Assert.That(rect.anchoredPosition.y, Is.EqualTo(expectedY));
    }
}
