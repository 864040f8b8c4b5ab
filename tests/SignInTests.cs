/*
 * Exercises the authentication views against the shared server: login, registration finished with
 * a verification code, password recovery, the agreements views and skipping sign-in. The constants
 * are path prefixes built on App.Auth. The helpers open the login view as a guest, fill and submit
 * it, and wait for a signed-in state. Accounts a test needs are created first through
 * RequestManagerTests.SignUp so that the server already knows them.
 */
using UnityEngine;
using Xunit;

[Collection("Server")]
public class SignInTests
{
    /// <summary>
    /// Each prefix ends with a slash so a child's name can be appended directly; Code keeps the
    /// view name "Verification" as it stands.
    /// </summary>
    private const string Login = App.Auth + "_loginer/";
    private const string Register = App.Auth + "_register/";
    private const string Code = App.Auth + "Verification/";
    private const string Forgot = App.Auth + "m_ForgotPasswordView/";
    private const string NewPassword = App.Auth + "_changePasswordView/";
    private readonly ServerFixture _server;

    public SignInTests(ServerFixture server)
    {
        _server = server;
        // Runs per test because xUnit builds a new instance for each one.
        PlayerLoopRunner.Reset();
    }

    /// <summary>
    /// Started as a guest past the first run, so the login view opens at once.
    /// </summary>
    private static void StartAtTheLoginView()
    {
        App.Start();
        App.RunUntil(() => App.Shown(Login));
    }

    private static void LogIn(string login, string password)
    {
        // Typing both fields before clicking lets the same helper submit a wrong attempt and then
        // the right one.
        App.Type(Login + "_usernameInput", login);
        App.Type(Login + "_passwordInput", password);
        App.Click(Login + "_loginButton");
    }

    private static void SignedInAs(string name)
    {
        // Tests pass the part of the login before the @, which is the profile name these accounts
        // get.
        App.RunUntil(() => RuntimeData.MyProfileData.name == name);
        Assert.False(App.Shown("AuthCanvas/Authenticator(Clone)"));
        Assert.True(App.Shown(App.Menu + "_loginButton"));
    }

    [Fact]
    public void LoginChecksItsFieldsThenSignsIn()
    {
        RequestManagerTests.SignUp(_server, "gina@example.com", "password1");
        StartAtTheLoginView();

        App.Click(Login + "_loginButton");
        // An empty submit sets both field validations at once, without waiting.
        Assert.Equal(("Field cannot be empty.", "Field cannot be empty."), (App.Text(Login + "_usernameValidation"), App.Text(Login + "_passwordValidation")));
        LogIn("gina@example.com", "short");
        // The five-character password is rejected at once, with no frames run and no loader shown;
        // a wrong password of full length gets the same message only after a wait.
        Assert.Equal("Invalid login or password.", App.Text(Login + "_globalValidation"));
        Assert.False(App.Shown("PopUps/_simpleLoader"));
        LogIn("gina@example.com", "password2");
        App.RunUntil(() => App.Text(Login + "_globalValidation") == "Invalid login or password.");

        LogIn("gina@example.com", "password1");

        SignedInAs("gina");
        var auth = RuntimeData.MyProfileData.AuthData;
        // The signed-in data keeps the login and password exactly as typed, next to a non-empty
        // token.
        Assert.Equal(("gina@example.com", "password1"), (auth.Username, auth.Password));
        Assert.False(string.IsNullOrEmpty(auth.Token));
    }

    [Fact]
    public void RegistrationChecksItsFieldsThenTheCodeSignsIn()
    {
        RequestManagerTests.SignUp(_server, "taken@example.com", "password1");
        StartAtTheLoginView();
        App.Click(Login + "_registerViewOpenerButton");
        App.Type(Register + "_usernameInput", "taken@example.com");
        App.Type(Register + "_passwordInput", "password1");
        App.Type(Register + "_confirmPasswordInput", "password2");
        App.Click(Register + "_registerButton");
        // Checks run one at a time: first the mismatch, then the four-character "pass" against the
        // eight-character minimum, then the terms toggle, and only then the server's check that
        // the login is taken.
        Assert.Equal("Password and confirm password do not match.", App.Text(Register + "_confirmPasswordValidation"));
        App.Type(Register + "_passwordInput", "pass");
        App.Type(Register + "_confirmPasswordInput", "pass");
        App.Click(Register + "_registerButton");
        Assert.Equal("Password must have at least 8 characters", App.Text(Register + "_passwordValidation"));
        App.Type(Register + "_passwordInput", "password1");
        App.Type(Register + "_confirmPasswordInput", "password1");
        App.Click(Register + "_registerButton");
        // Without the terms toggle switched on, valid fields still do not lead to the code view.
        Assert.False(App.Shown(Code));
        App.Do("click " + Register + "_termsAndConditionsToggle", "toggled");
        App.Click(Register + "_registerButton");
        App.RunUntil(() => App.Text(Register + "_usernameValidation").Contains("already been taken"));

        App.Type(Register + "_usernameInput", "hank@example.com");
        // Only the login is changed; the password fields keep their last valid values.
        App.Click(Register + "_registerButton");
        App.RunUntil(() => App.Shown(Code));
        App.Click(Code + "_backButton");
        // Going back keeps the register view with its fields filled, so pressing register again
        // requests a code again.
        Assert.True(App.Shown(Register));
        App.Click(Register + "_registerButton");
        App.RunUntil(() => App.Shown(Code));
        App.Type(Code + "_codeInput", "000000");
        App.Click(Code + "_confirmButton");
        App.RunUntil(() => App.Text(Code + "_validation") == "Incorrect pin entered.");
        // The wrong code has already been refused, so the right code from the server signs in.
        App.Type(Code + "_codeInput", _server.CodeFor("hank@example.com"));
        App.Click(Code + "_confirmButton");

        SignedInAs("hank");
        Assert.Equal("hank@example.com", RuntimeData.MyProfileData.AuthData.Username);
    }

    [Fact]
    public void APasswordIsRecoveredWithACodeAndOnlyTheNewOneSignsIn()
    {
        RequestManagerTests.SignUp(_server, "ivy@example.com", "password1");
        StartAtTheLoginView();
        App.Click(Login + "_forgotPasswordButton");
        App.Type(Forgot + "m_Username", "ivy@example.com");
        App.Click(Forgot + "Continue");
        App.RunUntil(() => App.Shown(Code));
        // The code view opened for recovery has no resend button.
        Assert.False(App.Shown(Code + "_resendCodeButton"));
        App.Type(Code + "_codeInput", _server.CodeFor("ivy@example.com"));
        App.Click(Code + "_confirmButton");
        App.RunUntil(() => App.Shown(NewPassword));
        App.Type(NewPassword + "m_PasswordField", "password2");
        App.Type(NewPassword + "m_ConfirmPasswordField", "password2");
        App.Click(NewPassword + "Confirm");
        App.RunUntil(() => App.Shown(Login));

        LogIn("ivy@example.com", "password1");
        // After the change, the old password fails and only the new one signs in.
        App.RunUntil(() => App.Text(Login + "_globalValidation") == "Invalid login or password.");
        LogIn("ivy@example.com", "password2");
        SignedInAs("ivy");
    }

    [Fact]
    public void TheAgreementsLinksAndButtonsOpenThePrivacyAndTermsViews()
    {
        StartAtTheLoginView();

        // Clicking the "terms" link in the agreements text opens only the terms view, while the
        // opener button opens only the privacy view.
        App.Do("click " + App.Auth + "_privacyPolicy terms", "clicked");
        PlayerLoopRunner.RunFor(0.1f);
        Assert.True(App.Shown(App.Auth + "TermsAndConditions"));
        Assert.False(App.Shown(App.Auth + "PrivacyPolicy"));
        App.Click(App.Auth + "TermsAndConditions/Close");
        App.Click(Login + "_privacyPolicyOpenerButton");
        Assert.True(App.Shown(App.Auth + "PrivacyPolicy"));
        Assert.False(App.Shown(App.Auth + "TermsAndConditions"));
    }

    [Fact]
    public void SkippingShowsTheMenuAndStartsTheGuestTimer()
    {
        StartAtTheLoginView();

        App.Click(Login + "_skipAuthenticationButton1");
        // One second of frames after skipping, the Authenticator is gone and the guest timer has
        // started, so passing the guest time shows the login pop-up.
        PlayerLoopRunner.RunFor(1);

        Assert.False(App.Shown("AuthCanvas/Authenticator(Clone)"));
        Assert.True(App.Shown(App.Menu + "_loginButton"));
        App.PassTheGuestTime();
        Assert.Equal("Now you need to be logged in to continue.", App.Text(App.PopUp + "_description"));
    }
}
