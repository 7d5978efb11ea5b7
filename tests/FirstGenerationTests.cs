using System.Linq;
using Xunit;

public class FirstGenerationTests : Play
{
    [Fact]
    public void ConnectionCheckShowsNoWarningOnlineAndBlinksOffline()
    {
        host.Start("menu");
        Run("wait 1");
        Assert.False(Shown("uyari"));
        Online(false);
        host.Start("menu");
        Run("wait 2");
        Assert.True(Shown("uyari"));
        bool before = Shown("asset");
        Run("wait 1");
        Assert.NotEqual(before, Shown("asset"));
    }

    [Fact]
    public void WordCountStaysWithinOneToNine()
    {
        host.Start("menu");
        Run(Enumerable.Repeat("click KelimeSayiDegistirTrue", 8).ToArray());
        Assert.Equal("9", Find<UnityEngine.UI.InputField>("KelimeSayisi").text);
        Run(Enumerable.Repeat("click KelimeSayiDegistirFalse", 10).ToArray());
        Assert.Equal("1", Find<UnityEngine.UI.InputField>("KelimeSayisi").text);
        Assert.Equal(1, Storage.KelimeSayisi);
    }
}
