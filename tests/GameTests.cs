/*
 * Drives the game's scripts through the example Scene and the engine stub, one 0.1 s frame at a
 * time, and checks saving, menus, music, steering, spikes, goals, unlocking, the game-over
 * sequence and interstitial counts. xUnit builds a new GameTests for each test, so the constructor
 * gives every test a fresh scene and a PlayerPrefs file of its own. Input is set through the
 * static Input fields before a Frame and must be cleared by hand afterwards, except keysDown,
 * which Frame empties itself. Results are read from ManagerGeneral's statics, from the scene's
 * objects and from the prefs file on disk.
 */
using System.IO;
using System.Linq;
using GoogleMobileAds;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job, through the example's scene; PlayerPrefs in a file of each test's own.</summary>
public class GameTests
{
    readonly Scene escena;
    readonly ManagerGeneral general;

    public GameTests()
    {
        // Reset drops the previous test's behaviours and pending coroutines. Setting path also
        // drops the cached values, and GetTempFileName creates an empty file, so every key reads 0
        // until set. Both steps come before new Scene so that whatever the new scripts read or
        // write uses this test's file.
        Engine.Reset();
        PlayerPrefs.path = Path.GetTempFileName();
        escena = new Scene();
        general = escena.general;
    }

    /// <summary>
    /// Same step as Scene.Esperar, so ten frames are one second of game time.
    /// </summary>
    static void Frame() => Engine.Frame(0.1f);

    /// <summary>From the main menu to the level menu and the level's button.</summary>
    void Jugar(int nivel)
    {
        // The first Frame runs the canvas scripts' Start before the menu opens. The second gives
        // the level that has just been activated its Start and first Update.
        Frame();
        escena.AbrirMenuNiveles();
        escena.Jugar(nivel);
        Frame();
    }

    Rigidbody2D Cuerpo(int nivel) => escena.Globo(nivel).GetComponent<Rigidbody2D>();

    static bool Activo(Transform objeto) => objeto.gameObject.activeSelf;

    [Fact]
    public void StartUp_FirstRunUnlocksLevel1AndSavesIt_LaterRunsLoadTheSavedProgress()
    {
        Frame();
        Assert.Equal(1, ManagerGeneral.nivelesDesbloqueados);
        Assert.Contains("nivelesDesbloqueados=1", File.ReadAllText(PlayerPrefs.path));

        PlayerPrefs.SetInt("contDeaths", 7);
        PlayerPrefs.SetInt("nivelesDesbloqueados", 5);
        // The path is unchanged, so the values saved above stay. Reset drops the first scene's
        // behaviours, so this Frame starts only the new scene's scripts, which must read back 7
        // and 5.
        Engine.Reset();
        new Scene();
        Frame();
        Assert.Equal(7, ManagerGeneral.contDeaths);
        Assert.Equal(5, ManagerGeneral.nivelesDesbloqueados);
    }

    [Fact]
    public void LevelButtons_AreEnabledUpToTheUnlockedCountAcrossTheThreeMenus()
    {
        // With 14 unlocked, buttons 1-10 of the first menu are levels 1-10 and buttons 1-4 of the
        // second are 11-14. Button 5 there (level 15) and all of the third menu must be off. Child
        // 0 is the back button and has no Button, so indices start at 1.
        PlayerPrefs.SetInt("nivelesDesbloqueados", 14);
        Frame();
        escena.AbrirMenuNiveles();
        bool Habilitado(Transform menu, int hijo) => menu.GetChild(hijo).GetComponent<Button>().interactable;
        Assert.True(Habilitado(general.MenuNiveles, 10));
        Assert.True(Habilitado(general.MenuNiveles2, 4));
        Assert.False(Habilitado(general.MenuNiveles2, 5));
        Assert.DoesNotContain(Enumerable.Range(1, 10), i => Habilitado(general.MenuNiveles3, i));
    }

    [Fact]
    public void Update_ShowsCounterMessagesAndMusicByScreen()
    {
        PlayerPrefs.SetInt("contDeaths", 3);
        var musica = general.Musica.GetComponent<AudioSource>();
        Frame();
        escena.AbrirMenuNiveles();
        Frame();
        Assert.Equal("DEATHS: 3", general.Deaths.GetChild(0).GetComponent<Text>().text);
        Assert.True(musica.isPlaying);
        // After Stop, one more frame on the same screen must not start the music again.
        musica.Stop();
        Frame();
        Assert.False(musica.isPlaying);

        escena.Jugar(1);
        Frame();
        // A spike hit must show Lose and mute the music. Reopening the level menu must hide Lose
        // again.
        escena.Chocar(1, escena.Espinas(1));
        Frame();
        Assert.True(Activo(general.Lose));
        Assert.True(musica.mute);
        general.MenuNiveles.gameObject.SetActive(true);
        Frame();
        Assert.False(Activo(general.Lose));

        general.MenuNiveles.gameObject.SetActive(false);
        // On the main menu and on the credits the deaths counter is hidden. Music started by hand
        // is stopped on the main menu.
        general.MenuPrincipal.gameObject.SetActive(true);
        musica.Play();
        Frame();
        Assert.False(Activo(general.Deaths));
        Assert.False(musica.isPlaying);
        general.MenuPrincipal.gameObject.SetActive(false);
        general.MenuCreditos.gameObject.SetActive(true);
        Frame();
        Assert.False(Activo(general.Deaths));
    }

    [Fact]
    public void ExitDialog_FreezesTheBalloonUntilCambiarFalse_ExitQuits()
    {
        Jugar(1);
        Input.mousePosition = new Vector3(0, 100, 0);
        Input.mouseButtons.Add(0);
        Frame();
        // Escape is pressed for one frame only, because Frame clears keysDown. The position read
        // after that frame must still hold one frame later while the exit dialog is up.
        Input.keysDown.Add(KeyCode.Escape);
        Frame();
        var quieto = escena.Globo(1).position;
        Frame();
        Assert.True(Activo(general.MenuExit));
        Assert.True(Cuerpo(1).isKinematic);
        Assert.Equal(quieto, escena.Globo(1).position);

        // The mouse is still held, so once the dialog is closed the balloon must move again.
        general.CambiarFalse();
        Frame();
        Assert.False(Cuerpo(1).isKinematic);
        Assert.NotEqual(quieto, escena.Globo(1).position);
        general.Exit();
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void AbrirUrl_OpensTheLink()
    {
        general.abrir_url("https://example.com/");
        Assert.Equal("https://example.com/", Application.lastURL);
    }

    [Fact]
    public void Steering_Finger0OrTheMousePullsTheBalloon_OtherFingersAreIgnored()
    {
        Jugar(1);
        // Finger 1 alone must leave the balloon at the origin, although the body is already
        // kinematic.
        Input.touches = new[] { new Touch { fingerId = 1, position = new Vector2(0, 100) } };
        Frame();
        Assert.True(Cuerpo(1).isKinematic);
        Assert.Equal(new Vector3(0, 0, 0), escena.Globo(1).position);

        Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(0, 100) } };
        Frame();
        // From (0,0) toward (0,100), one frame moves the balloon 6 units, to (0,6). The mouse at
        // (100,6) then pulls it 6 units along x, to (6,6). Gravity is 0 while steering and becomes
        // 2 on release.
        Assert.Equal(6, escena.Globo(1).position.y, 3);
        Assert.Equal(0, Cuerpo(1).gravityScale);

        Input.touches = new Touch[0];
        Input.mousePosition = new Vector3(100, 6, 0);
        Input.mouseButtons.Add(0);
        Frame();
        Assert.Equal(6, escena.Globo(1).position.x, 3);
        Assert.Equal(0, Cuerpo(1).gravityScale);

        Input.mouseButtons.Clear();
        Frame();
        Assert.Equal(2, Cuerpo(1).gravityScale);
        Assert.False(Cuerpo(1).isKinematic);
    }

    [Fact]
    public void Spikes_CountOneDeathSavedAtOnce_ASecondHitDoesNotCount()
    {
        Jugar(1);
        // The second hit must not count. The file already holds the death without another frame,
        // so it is saved on the hit itself.
        escena.Chocar(1, escena.Espinas(1));
        escena.Chocar(1, escena.Espinas(1));
        Assert.Equal(1, ManagerGeneral.contDeaths);
        Assert.Contains("contDeaths=1", File.ReadAllText(PlayerPrefs.path));
        Assert.True(escena.Globo(1).GetComponent<Animator>().GetBool("revento"));
        Assert.True(general.Efectos.GetComponent<AudioSource>().isPlaying);
        Assert.True(ManagerGeneral.derrota);
    }

    [Theory]
    [InlineData(1, 1, 1, 2)]
    [InlineData(3, 1, 9, 9)]
    [InlineData(22, 2, 22, 23)]
    [InlineData(25, 3, 30, 30)]
    public void Goals_MoveToTheNextPointAndWinOnTheLast_OnlyTheNewestLevelUnlocksTheNext(int nivel, int puntos, int desbloqueados, int esperados)
    {
        // Data rows are level, goal points, unlocked and expected unlocked. Level 22 with 22
        // unlocked needs 2 points and unlocks 23. Level 3 with 9 unlocked wins but stays at 9,
        // because it is not the newest level. Children are Globo, Meta, then points 2-4 and
        // Espinas, so each hit before the last must move the goal to child 2 + punto.
        PlayerPrefs.SetInt("nivelesDesbloqueados", desbloqueados);
        Jugar(nivel);
        for (int punto = 1; punto < puntos; punto++)
        {
            escena.Chocar(nivel, escena.Meta(nivel));
            Assert.False(ManagerGeneral.victoria);
            Assert.Equal(escena.Nivel(nivel).GetChild(2 + punto).position, escena.Meta(nivel).position);
        }
        escena.Chocar(nivel, escena.Meta(nivel));
        Assert.True(ManagerGeneral.victoria);
        Assert.Equal(esperados, ManagerGeneral.nivelesDesbloqueados);
        Assert.Contains("nivelesDesbloqueados=" + esperados, File.ReadAllText(PlayerPrefs.path));
    }

    [Fact]
    public void LevelStart_AfterALossPutsBalloonAndGoalBackAndClearsTheFlags_Level31KeepsItsGoal()
    {
        PlayerPrefs.SetInt("nivelesDesbloqueados", 22);
        Jugar(22);
        // One held frame moves the balloon off the origin. The goal is hit once and then the
        // spikes. 2.5 s later the level must have restarted: balloon and goal back, flags cleared,
        // and one goal hit no longer enough to win.
        Input.mousePosition = new Vector3(0, 100, 0);
        Input.mouseButtons.Add(0);
        Frame();
        Input.mouseButtons.Clear();
        escena.Chocar(22, escena.Meta(22));
        escena.Chocar(22, escena.Espinas(22));
        Scene.Esperar(2.5f);
        Assert.True(Activo(escena.Nivel(22)));
        Assert.Equal(new Vector3(0, 0, 0), escena.Globo(22).position);
        Assert.Equal(escena.Nivel(22).GetChild(2).position, escena.Meta(22).position);
        Assert.False(ManagerGeneral.derrota || ManagerGeneral.victoria || ManagerGeneral.checkGameOver);
        Assert.False(escena.Globo(22).GetComponent<Animator>().GetBool("revento"));
        escena.Chocar(22, escena.Meta(22));
        Assert.False(ManagerGeneral.victoria);

        // No frame follows. The level's activation alone must set nivelActual, and level 31's goal
        // keeps its scene position (0,100).
        escena.Jugar(31);
        Assert.Equal(31, ManagerGeneral.nivelActual);
        Assert.Equal(new Vector3(0, 100, 0), escena.Meta(31).position);
    }

    [Fact]
    public void GameOver_ShowsTheMessageTwoSecondsThenTheNextLevel_NothingSwappedBehindAMenu()
    {
        Jugar(1);
        escena.Chocar(1, escena.Meta(1));
        Frame();
        // One frame and 1.5 s in, Win shows. After 2.6 s of frames in all it has gone, and level 1
        // has been swapped for level 2.
        Scene.Esperar(1.5f);
        Assert.True(Activo(general.Win));
        Scene.Esperar(1);
        Assert.False(Activo(general.Win));
        Assert.False(Activo(escena.Nivel(1)));
        Assert.True(Activo(escena.Nivel(2)));

        escena.Chocar(2, escena.Meta(2));
        Frame();
        // Opening the level menu during the delay must stop the swap, so level 3 stays off.
        general.MenuNiveles.gameObject.SetActive(true);
        Scene.Esperar(2.5f);
        Assert.True(Activo(escena.Nivel(2)));
        Assert.False(Activo(escena.Nivel(3)));
    }

    [Fact]
    public void Interstitial_AfterThreeWinsOrFiveLosses_AnyAdResetsBoth()
    {
        // adsShown is static, so earlier tests' ads are cleared first.
        InterstitialClient.adsShown = 0;
        Jugar(1);
        void Terminar(bool gana, int veces)
        {
            for (int i = 0; i < veces; i++)
            {
                // Read on each pass, because a win moves play to the next level.
                int nivel = ManagerGeneral.nivelActual;
                escena.Chocar(nivel, gana ? escena.Meta(nivel) : escena.Espinas(nivel));
                Scene.Esperar(2.5f);
            }
        }
        // 2 wins and 4 losses reach neither count, and a third win shows the first ad. That ad
        // clears both counts: 1 loss and 2 wins show nothing, and 4 more losses make 5 and the
        // second ad. That ad clears the wins again, so 1 win shows nothing and 2 more make 3 and
        // the third ad. Without the clearing, the win at 755 would already have shown one.
        Terminar(true, 2);
        Terminar(false, 4);
        Assert.Equal(0, InterstitialClient.adsShown);
        Terminar(true, 1);
        Assert.Equal(1, InterstitialClient.adsShown);
        Terminar(false, 1);
        Terminar(true, 2);
        Assert.Equal(1, InterstitialClient.adsShown);
        Terminar(false, 4);
        Assert.Equal(2, InterstitialClient.adsShown);
        Terminar(true, 1);
        Assert.Equal(2, InterstitialClient.adsShown);
        Terminar(true, 2);
        Assert.Equal(3, InterstitialClient.adsShown);
        // Five direct calls with 2 must add no ad, even though the stub's client is loaded again
        // after each show.
        for (int i = 0; i < 5; i++) general.MostrarIntersticial(2);
        Assert.Equal(3, InterstitialClient.adsShown);
    }
}
