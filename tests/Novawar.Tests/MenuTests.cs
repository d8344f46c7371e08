using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartShowsTheMainMenuAndTheHostMenuShowsSetupErrors()
    {
        World.Start();
        Assert.True(World.Shows("[button] Host game") && World.Shows("[button] Join game") && World.Shows("[button] Quit"));
        World.Do("click Host game");
        Assert.True(World.Shows("[button] Add Expanse (Fleet Battle)"));
        World.Do("click Start");
        // Starting with no maps is refused.
        Assert.True(World.Shows("[label] maplist empty"));
        // Field 4 is the maximum player count.
        World.Do("click Add Asteroids (Deathmatch)", "type 4 0", "click Start");
        Assert.True(World.Shows("[label] max players cannot be zero"));
        // Text that is not a number leaves the field at 0.
        World.Do("type 4 many");
        Assert.True(World.Shows("[field 4] 0"));
        World.Do("click Back");
        Assert.True(World.Shows("[button] Join game"));
        World.Do("click Join game");
        Assert.True(World.Shows("[label] Server IP"));
        // The join menu has replaced the host menu, so the command returns an error text instead
        // of an empty string.
        Assert.Equal("no such widget: Host game\n", StandIn.Command("click Host game"));
    }

    [Fact]
    public void LevelSettingsSurviveTheirXml()
    {
        LevelSettings settings = new LevelInfo("Derelict (Fleet Battle)", "Fleet Battle").settings;
        settings["Score Limit"] = 77;
        StringWriter writer = new StringWriter();
        new XmlSerializer(typeof(LevelSettings)).Serialize(writer, settings);
        XmlReader reader = XmlReader.Create(new StringReader(writer.ToString()));
        LevelSettings read = (LevelSettings)new XmlSerializer(typeof(LevelSettings)).Deserialize(reader);
        // The changed value of 77 must come back from the XML along with the rest.
        Assert.Equal(settings, read);
    }
}
