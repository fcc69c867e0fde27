using Xunit;

// Sign in and start: the sign-in stand-in, Start, the game scene asks for a nickname.
public class StartTests : GameFixture
{
    [Fact]
    public void SignInEnablesStartWhichLoadsTheGameAskingForANickname()
    {
        string log = Example.Host.Start(SaveDir);
        Assert.Contains("signed in", log + Run("wait 1"));
        Assert.Contains("StartCanvas/Start [button]", Run("show"));

        Run("tap StartCanvas/Start", "wait 2");
        Assert.NotNull(Find("OnlineHandler"));
        Assert.True(Find("UserCreationPanel").activeSelf);
        Assert.Contains("UserCreationPanel/NicknameField [input]", Run("show"));
    }
}
