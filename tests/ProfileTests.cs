/*
 * Checks that the profile icon list offers the default characters plus any character at its level
 * cap, and that the chosen icon is saved on the server and shown again after a restart.
 */
using UnityEngine;
using Xunit;
using static Harness;

public class ProfileTests
{
	private static string ProfileIcon()
	{
		// Reads the sprite of the lobby's profile button, which shows the current profile icon.
		return GameObject.Find("Top/ProfileBtn").GetComponent<UISprite>().spriteName;
	}

	[Fact]
	public void TheIconListHoldsTheDefaultsAndTheCharactersAtTheirCapAndAChangedIconStaysAfterARestart()
	{
		using (Harness h = new Harness())
		{
			Shell shell = EnterLobby(h.Settings, "Quy");
			Assert.Equal("icon_hero_101", ProfileIcon());
			// The grade 1 character 106 raised to its level cap (grade × 10).
			GameServer.Account account = Account(h);
			account.Monsters.Find(m => m.Code == 106).Level = 10;

			Steps(shell, "tap ProfileBtn");
			string list = shell.Execute("show");
			Assert.Contains("Title  \"Profile\"", list);
			// Slots 1 to 4 hold the default icons 101 to 104, and slot 5 holds the capped
			// character.
			for (int i = 1; i <= 4; i++)
				Assert.Equal("icon_hero_10" + i, GameObject.Find("ProfileRow/Slot" + i + "/Character/Icon").GetComponent<UISprite>().spriteName);
			Assert.Equal("icon_hero_106", GameObject.Find("ProfileRow/Slot5/Character/Icon").GetComponent<UISprite>().spriteName);
			Assert.True(Harness.Shown("ProfileRow/Slot1/Select"));

			Steps(shell, "tap Slot5#1", "tap ProfileChangeBtn");
			Assert.True(Harness.Shown("ProfileRow/Slot5/Select"));
			Assert.False(Harness.Shown("ProfileRow/Slot1/Select"));
			Assert.Equal("icon_hero_106", ProfileIcon());
			Assert.Equal(106, account.ProfileNumber);

			Steps(shell, "tap ProfileCloseBtn");
			Assert.False(Harness.Shown("Panel_Profile_UI(Clone)"));

			// A new start still shows icon 106, so the choice comes back from the account.
			EnterLobby(h.Settings, null);
			Assert.Equal("icon_hero_106", ProfileIcon());
		}
	}
}
