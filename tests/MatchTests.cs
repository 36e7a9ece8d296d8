// Jobs 16 and 25 to 30: the match from GameManager on a Game scene as the host builds it.
public class MatchTests : Host
{
    [Fact]
    public void Smoke()
    {
        Random.InitState(1);
        var s = GameScene.Build();
        World.RunSeconds(5);
        Console.WriteLine(s.Game.currentNameLevel + " " + s.Game.GeneralCountPlayers + " " + s.Game.UiTimer.text);
    }
}
