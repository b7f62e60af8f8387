using UnityEngine;
using Xunit;

public class BrickTests
{
    [Fact]
    public void BrickChangesOnTheFirstTwoHitsAndGoesOnTheThird()
    {
        Game.NewGame();
        var brick = Game.Find("Brick").GetComponent<BrickController>();
        var sprite = brick.GetComponent<SpriteRenderer>();
        brick.gotHit();
        Assert.Same(brick.sprite1Hit, sprite.sprite);
        brick.gotHit();
        Assert.Same(brick.sprite2Hit, sprite.sprite);
        brick.gotHit();
        Game.Run(0.1f);
        Assert.True(brick == null);
    }
}
