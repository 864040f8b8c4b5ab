/*
 * Drives the settings panel of the signed-in user's own profile page through typed UI commands,
 * checking each action against the server. OpenSettings reuses MyProfileTests to open the profile,
 * then expands the bottom view until the settings buttons show. Validations, Colour and the row
 * counts read the text dump from Player.Commands.Show instead of querying components. Account
 * changes are confirmed both by returning to the login view in the Boot scene with the token
 * cleared, and by signing in directly against the server's login endpoint. Location and
 * blocked-user tests change RuntimeData or the server before the panel opens, so the order of
 * these steps matters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The settings panel of my profile page, driven with the typed commands.
/// </summary>
[Collection("Server")]
public class ProfileSettingsTests
{
    /// <summary>
    /// The settings sit inside the bottom view, which has to be expanded before any of these paths
    /// are shown.
    /// </summary>
    private const string Settings = MyProfileTests.First + "_parentView/_bottomView/_settingsView/_settingsContentView/_settings/";
    private const string Changer = MyProfileTests.Page + "_changePasswordView/";
    private const string Deleter = MyProfileTests.Page + "_accountDeleter/";
    private const string Blocked = MyProfileTests.Page + "_blockedUsersView/";
    private readonly ServerFixture _server;

    public ProfileSettingsTests(ServerFixture server)
    {
        _server = server;
        PlayerLoopRunner.Reset();
    }

    private string OpenSettings(string login)
    {
        // Returns the token from OpenMyProfile for tests that call the server directly.
        var token = MyProfileTests.OpenMyProfile(_server, login);
        App.Click(MyProfileTests.First + "_parentView/_bottomView/_bottomViewButton");
        App.RunUntil(() => App.Shown(Settings + "_logOutButton"));
        return token;
    }

    /// <summary>
    /// Keeps the dump lines that mention Validation and takes the text between the first two double
    /// quotes of each. Three fields whose messages are "", "" and "Passwords do not match" join to
    /// "||Passwords do not match".
    /// </summary>
    private string Validations(string view) =>
        string.Join("|", Player.Commands.Show(view).Split('\n').Where(l => l.Contains("Validation")).Select(l => l.Split('"')[1]));

    private static void BackAtTheLoginView()
    {
        // Signing out, changing the password and deleting the account all return to the Boot
        // scene, and the login view appears only after that.
        App.RunUntil(() => SceneManager.GetActiveScene().name == "Boot");
        App.RunUntil(() => App.Shown(App.Auth + "_loginer"));
        // The local token is cleared when the app returns to the login view.
        Assert.Null(RuntimeData.MyProfileData.AuthData.Token);
    }

    /// <summary>
    /// The check bypasses the app: a body containing "token" counts as a successful sign-in.
    /// </summary>
    private bool SignsIn(string login, string password) =>
        _server.Post("/api/auth/login", ("email_or_phone", login), ("password", password)).Contains("token");

    [Fact]
    public void ThePasswordChangesAfterItsChecksAndTheNewOneSignsIn()
    {
        OpenSettings("lena@settings.example.com");
        App.Click(Settings + "_changePasswordButton");

        // Clicking with all three fields empty flags each of them.
        App.Click(Changer + "_okButton");
        Assert.Equal("Fill in the field|Fill in the field|Fill in the field", Validations(Changer));
        App.Type(Changer + "_oldPassword", "wrongpass1");
        App.Type(Changer + "_newPassword", "password2");
        App.Type(Changer + "_repeatPassword", "password3");
        App.Click(Changer + "_okButton");
        // The old password passes the local checks and is only judged by the server, so only the
        // repeat field is flagged.
        Assert.Equal("||Passwords do not match", Validations(Changer));
        App.Type(Changer + "_newPassword", "short");
        App.Type(Changer + "_repeatPassword", "short");
        App.Click(Changer + "_okButton");
        // The length rule is reported on both new fields, and it takes the place of the mismatch
        // message.
        Assert.Equal("|Password must have at least 8 characters|Password must have at least 8 characters", Validations(Changer));
        App.Type(Changer + "_newPassword", "password2");
        App.Type(Changer + "_repeatPassword", "password2");
        App.Click(Changer + "_okButton");
        // The server's rejection arrives after a request, hence the wait. It shows on the old
        // password field and leaves the other two blank.
        App.RunUntil(() => Validations(Changer) == "The old password is incorrect.||");

        App.Type(Changer + "_oldPassword", "password1");
        App.Click(Changer + "_okButton");
        // A successful change signs the user out.
        BackAtTheLoginView();
        Assert.True(SignsIn("lena@settings.example.com", "password2"));
        // Both checks are needed to show that the new password works and the old one no longer
        // does.
        Assert.False(SignsIn("lena@settings.example.com", "password1"));
    }

    [Fact]
    public void TheAccountIsDeletedWithItsPasswordAfterTheConfirmation()
    {
        OpenSettings("mona@settings.example.com");
        App.Click(Settings + "_deleteAccountButton");
        // A confirmation pop-up comes before the deleter view.
        Assert.StartsWith("This action will permanently delete your account", App.Text(App.PopUp + "_description"));
        App.Click(App.PopUp + "_okButton");

        App.Click(Deleter + "_okBtn");
        // An empty password is caught locally, before any request.
        Assert.Equal("Passford cannot be empty", App.Text(Deleter + "_validation"));
        App.Type(Deleter + "_passwordInput", "wrongpass1");
        App.Click(Deleter + "_okBtn");
        // A wrong password brings a pop-up whose ok button reads "Try again", so the wait checks
        // both its presence and its label.
        App.RunUntil(() => App.Shown(App.PopUp + "_okButton") && App.Text(App.PopUp + "_okButton/Text") == "Try again");
        Assert.Contains("The password is incorrect.", App.Text(App.PopUp + "_description"));
        App.Click(App.PopUp + "_cancelButton");
        // Cancelling a failed attempt leaves the account able to sign in.
        Assert.True(SignsIn("mona@settings.example.com", "password1"));

        App.Type(Deleter + "_passwordInput", "password1");
        App.Click(Deleter + "_okBtn");
        BackAtTheLoginView();
        Assert.False(SignsIn("mona@settings.example.com", "password1"));
    }

    [Fact]
    public void LogOutAfterItsConfirmationComesBackAsAGuest()
    {
        OpenSettings("nina@settings.example.com");
        // The id is kept before logging out so the server's log line for this user can be found.
        var id = RuntimeData.MyProfileData.id;

        App.Click(Settings + "_logOutButton");
        Assert.Equal("Are you sure you want to log out?", App.Text(App.PopUp + "_description"));
        App.Click(App.PopUp + "_okButton");
        BackAtTheLoginView();
        // The logout request may finish after the scene change, so the wait allows for it, and
        // exactly one line must be logged.
        App.RunUntil(() => _server.Logged($"user {id}: logout").Count == 1);
    }

    [Fact]
    public void HelpSendsTheMessageAndThePrivacyPolicyOpensAndCloses()
    {
        OpenSettings("olga@settings.example.com");

        App.Click(Settings + "_helpButton");
        App.Type(MyProfileTests.Page + "_helpView/_input", "The map does not load");
        App.Click(MyProfileTests.Page + "_helpView/_okButton");
        // Success is reported in a pop-up, and the help view closes.
        App.RunUntil(() => Player.Commands.Show("PopUps").Contains("Your message has been sent successfully."));
        Assert.False(App.Shown(MyProfileTests.Page + "_helpView"));

        App.Click(Settings + "_privacyPolicy");
        Assert.Equal("Privacy policy", App.Text(MyProfileTests.Page + "_privacyPolicyView/Title"));
        App.Click(MyProfileTests.Page + "_privacyPolicyView/Close");
        Assert.False(App.Shown(MyProfileTests.Page + "_privacyPolicyView"));
    }

    [Fact]
    public void ANewCountryClearsTheRegionAndCityWhichOpenOnlyBelowASetLevel()
    {
        OpenSettings("paul@settings.example.com");
        // A new account's settings start with these location values.
        Assert.Equal("Germany", App.Text(Settings + "_countryButton/Text"));
        Assert.Equal("Berlin", App.Text(Settings + "_regionButton/Text"));
        Assert.Equal("Berlin", App.Text(Settings + "_cityButton/Text"));

        App.Click(Settings + "_countryButton");
        // "fran" finds "France" and drops "Germany", so the search ignores case.
        App.Type(MyProfileTests.Page + "_countriesSearchView/_input", "fran");
        var found = Player.Commands.Show(MyProfileTests.Page + "_countriesSearchView/_content");
        Assert.Contains("\"France\"", found);
        Assert.DoesNotContain("\"Germany\"", found);
        // The filtered list holds France first, so the first item is chosen.
        App.Click(MyProfileTests.Page + "_countriesSearchView/_content/CountryItem(Clone)");

        Assert.False(App.Shown(MyProfileTests.Page + "_countriesSearchView"));
        Assert.Equal("France", App.Text(Settings + "_countryButton/Text"));
        // A new country resets both buttons to their placeholder labels.
        Assert.Equal(("Region", "City"), (App.Text(Settings + "_regionButton/Text"), App.Text(Settings + "_cityButton/Text")));
        // The stored location takes the country's code and an empty city.
        Assert.Equal(("France", "FR", ""), (RuntimeData.MyProfileData.Location.country, RuntimeData.MyProfileData.Location.iso, RuntimeData.MyProfileData.Location.city));
        // The city search stays closed while no region is set, but the region search opens.
        App.Click(Settings + "_cityButton");
        Assert.False(App.Shown(MyProfileTests.Page + "_citiesSearchView"));
        App.Click(Settings + "_regionButton");
        Assert.True(App.Shown(MyProfileTests.Page + "_regionsSearchView"));
    }

    [Fact]
    public void ACountryIsChosenWhenTheLocationRequestFailed()
    {
        MyProfileTests.OpenMyProfile(_server, "ruth@settings.example.com");
        // The location is loaded first and then cleared, so that opening the settings has to
        // request it again.
        App.RunUntil(() => RuntimeData.MyProfileData.Location != null);
        RuntimeData.MyProfileData.Location = null;
        // The location services answer 404 while the settings open.
        Hosts.Server = _server.Url + "/down";
        App.Click(MyProfileTests.First + "_parentView/_bottomView/_bottomViewButton");
        PlayerLoopRunner.RunFor(2);
        Hosts.Server = _server.Url;
        // The failed request leaves the location null, and choosing a country below creates it.
        Assert.Null(RuntimeData.MyProfileData.Location);

        App.Click(Settings + "_countryButton");
        App.Type(MyProfileTests.Page + "_countriesSearchView/_input", "fran");
        App.Click(MyProfileTests.Page + "_countriesSearchView/_content/CountryItem(Clone)");
        Assert.Equal("France", App.Text(Settings + "_countryButton/Text"));
        Assert.Equal(("France", "FR"), (RuntimeData.MyProfileData.Location.country, RuntimeData.MyProfileData.Location.iso));
    }

    [Fact]
    public void BlockedUsersAreListedSearchedUnblockedAndOpened()
    {
        var names = new[] { "quinn", "quincy", "rita" };
        // Each name makes its own account, and its id is read from the server with that account's
        // token.
        var ids = names.Select(n => (int)MyProfileTests.Me(_server, App.SignedIn(_server, n + "@settings.example.com").AuthData.Token)["id"]).ToList();
        var token = App.SignedIn(_server, "sara@settings.example.com").AuthData.Token;
        using (var client = new HttpClient())
        {
            // Sara blocks all three directly on the server before the app starts, so the app has
            // to load them from there.
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
            foreach (var id in ids)
                client.PostAsync(_server.Url + "/api/users/block-user", new FormUrlEncodedContent(new Dictionary<string, string> { ["blocked_id"] = id.ToString() })).Wait();
        }
        // The app starts with a profile that includes the password as well as the token.
        App.Start(new MyProfileData { AuthData = new AuthData { Username = "sara@settings.example.com", Password = "password1", Token = token } });
        App.RunUntil(() => App.Shown(App.Menu + "_myProfileButton"));
        App.Click(App.Menu + "_myProfileButton");
        App.RunUntil(() => App.Shown(MyProfileTests.First + "_name"));
        App.Click(MyProfileTests.First + "_parentView/_bottomView/_bottomViewButton");
        App.RunUntil(() => App.Shown(Settings + "_blockedUsers"));

        App.Click(Settings + "_blockedUsers");
        // Each row has one line containing "Unblock", so the line count equals the number of rows.
        Assert.Equal(3, Player.Commands.Show(Blocked + "_parent").Split('\n').Count(l => l.Contains("Unblock")));
        // "QUIN" in upper case matches both lower-case "quin" names and drops rita, which shows
        // case-insensitive search.
        App.Type(Blocked + "_searchInput", "QUIN");
        var shown = Player.Commands.Show(Blocked + "_parent");
        Assert.Contains("\"quinn\"", shown);
        Assert.Contains("\"quincy\"", shown);
        Assert.DoesNotContain("\"rita\"", shown);

        // Unblocks the first filtered row, which is quinn or quincy.
        App.Click(Blocked + "_parent/BlockedProfileViewer(Clone)/_unblockButton");
        App.RunUntil(() => Player.Commands.Show("PopUps").Contains("\"Unblocked\""));
        // The server's list must shrink to two as soon as the "Unblocked" pop-up appears.
        Assert.Equal(2, MyProfileTests.Me(_server, token)["blockedUsers"].Count());
        PlayerLoopRunner.RunFor(0.1f);
        // Clearing the search brings back the full list, which now has two rows.
        App.Type(Blocked + "_searchInput", "");
        Assert.Equal(2, Player.Commands.Show(Blocked + "_parent").Split('\n').Count(l => l.Contains("Unblock")));

        App.Click(Blocked + "_parent/BlockedProfileViewer(Clone)/_openProfileButton");
        // The check only asks for one of the blocked ids, since which row comes first is not
        // fixed.
        Assert.Contains(RuntimeData.CurrentUserId, ids);
        App.RunUntil(() => App.Shown("Canvas/OtherProfile(Clone)"));
        // Closing the list hides the whole blocked-users view.
        App.Click(Blocked + "Close");
        Assert.False(App.Shown(Blocked));
    }

    [Fact]
    public void TheLoginAndRegisterButtonsLightUpOnlyWhileEachFieldOfTheirFormHoldsText()
    {
        App.Start();
        const string login = App.Auth + "_loginer/", register = App.Auth + "_register/";
        App.RunUntil(() => App.Shown(login));
        // Takes the first dump line of the button and keeps the text after its last '['. For
        // example, "… [colour #7F7F7F]" gives "colour #7F7F7F]".
        string Colour(string button) => Player.Commands.Show(button).Split('\n')[0].Split('[').Last();
        // With no text typed, the login button has the dimmed colour.
        Assert.Equal("colour #7F7F7F]", Colour(login + "_loginButton"));

        App.Type(login + "_usernameInput", "ann@example.com");
        Assert.Equal("colour #7F7F7F]", Colour(login + "_loginButton"));
        App.Type(login + "_passwordInput", "password1");
        Assert.Equal("colour #3399FF]", Colour(login + "_loginButton"));
        // Emptying any one field dims the button again.
        App.Type(login + "_usernameInput", "");
        Assert.Equal("colour #7F7F7F]", Colour(login + "_loginButton"));

        App.Click(login + "_registerViewOpenerButton");
        App.Type(register + "_usernameInput", "ann@example.com");
        App.Type(register + "_passwordInput", "password1");
        // Registering needs a third field, the password confirmation, before its button lights up.
        Assert.Equal("colour #7F7F7F]", Colour(register + "_registerButton"));
        App.Type(register + "_confirmPasswordInput", "password1");
        Assert.Equal("colour #3399FF]", Colour(register + "_registerButton"));
    }
}
