using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class TouchTests
{
    [Fact]
    public void ASwipeOnTheTouchAreaGivesTheDogItsDirectionAndTheReleaseStopsIt()
    {
        EngineHost.Reset();
        TouchBehaviour.downed = false;
        TouchBehaviour touch = null;
        EngineHost.LoadScene(() =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            touch = new GameObject("TouchArea", typeof(RectTransform)).AddComponent<TouchBehaviour>();
        });
        List<string> heard = new List<string>();
        touch.OnDirectionChange += (old, cur) => heard.Add(old + ">" + cur);
        bool pressedWhileSwiping = false;
        touch.OnDirectionChange += (old, cur) => pressedWhileSwiping |= cur != Direction.Undefined && TouchBehaviour.Instance.IsPressed;

        EventSystemHost.Drag(touch.gameObject, new Vector2(200, 300), new Vector2(320, 280));
        EventSystemHost.Drag(touch.gameObject, new Vector2(200, 300), new Vector2(190, 120));

        Assert.Equal(new[] { "Undefined>Right", "Right>Undefined", "Undefined>Down", "Down>Undefined" }, heard);
        Assert.True(pressedWhileSwiping);
        Assert.False(TouchBehaviour.downed);
        Assert.Equal(Vector2.zero, touch.delta);
    }
}
