/*
 * Runs the menus, death counter, music and end-of-round flow for the level objects under Niveles.
 * Start reads saved progress from PlayerPrefs and sets which level buttons are interactable.
 * Update polls the static derrota and victoria flags that ManagerNivel sets on collision, mutes
 * music and, through the checkGameOver latch, starts GameOver once per round. GameOver shows Win
 * or Lose for two seconds and then, unless a menu is open, restarts the current level or activates
 * the next one, counting toward an interstitial ad. The static fields are the state shared with
 * ManagerNivel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ManagerGeneral : MonoBehaviour
{
    /// <summary>
    /// Children are level objects indexed by nivelActual; GameOver toggles child nivelActual to
    /// restart it or activates child nivelActual + 1.
    /// </summary>
    public Transform Niveles;

    /// <summary>
    /// Each of these three panels holds ten level buttons at child indices 1 to 10; CargarNiveles
    /// never reads child 0.
    /// </summary>
    public Transform MenuNiveles;
    public Transform MenuNiveles2;
    public Transform MenuNiveles3;
    public Transform MenuPrincipal;
    public Transform MenuCreditos;
    public Transform MenuExit;

    public Transform Musica;
    public Transform Efectos;

    /// <summary>
    /// Its first child must carry the Text that Update rewrites every frame.
    /// </summary>
    public Transform Deaths;

    public Transform Win;
    public Transform Lose;

    /// <summary>
    /// ManagerNivel sets derrota or victoria on collision and clears both, along with
    /// checkGameOver, in its Start.
    /// </summary>
    public static bool derrota;
    public static bool victoria;
    public static bool checkGameOver;

    public static int nivelActual;
    /// <summary>
    /// Highest level whose button is interactable, saved under the PlayerPrefs key of the same
    /// name.
    /// </summary>
    public static int nivelesDesbloqueados;
    public static int contDeaths;
    /// <summary>
    /// While true, ManagerNivel keeps its body kinematic and ignores input; Escape sets it and
    /// CambiarFalse clears it.
    /// </summary>
    public static bool exitbool;

    Button btnnivel;

    Text txtdeaths;

    /// <summary>
    /// Static so ManagerNivel can play the effect sound on a death.
    /// </summary>
    public static AudioSource audiosourceMusica;
    public static AudioSource audiosourceEfecto;

    /// <summary>
    /// Stops the music from restarting every frame the level menu is visible; cleared on the main
    /// menu so it plays again later.
    /// </summary>
    bool musicaIniciada = false;

    /// <summary>
    /// Countdowns to an ad: a win takes one from the first and a loss one from the second, and
    /// whichever reaches zero shows the interstitial and resets both.
    /// </summary>
    int intersticialVictorias = 3;
    int intersticialDerrotas = 5;

    private void Awake()
    {
        // Awake runs before Start, so preparation begins before any round can end.
        EasyGoogleMobileAds.GetInterstitialManager().PrepareInterstitial("YOUR_INTERSTITIAL_AD_UNIT_ID");
    }

    void Start()
    {
        exitbool = false;
        derrota = false;
        victoria = false;

        musicaIniciada = false;

        txtdeaths = Deaths.GetChild(0).gameObject.GetComponent<Text>();

        audiosourceMusica = Musica.gameObject.GetComponent<AudioSource>();
        audiosourceEfecto = Efectos.gameObject.GetComponent<AudioSource>();
        // GetInt yields 0 for an absent key, so a first run starts with no deaths.
        contDeaths = PlayerPrefs.GetInt("contDeaths");

        nivelesDesbloqueados = PlayerPrefs.GetInt("nivelesDesbloqueados");

        // With no saved key, level 1 is unlocked and saved so at least its button is interactable.
        if (nivelesDesbloqueados == 0)
        {
            PlayerPrefs.SetInt("nivelesDesbloqueados", 1);
            nivelesDesbloqueados = 1;
        }
        nivelesDesbloqueados = PlayerPrefs.GetInt("nivelesDesbloqueados");

        CargarNiveles();
    }

    void Update()
    {
        txtdeaths.text = "DEATHS: " + contDeaths;

        if (derrota || victoria)
        {
            audiosourceMusica.mute = true;
        }
        else
        {
            audiosourceMusica.mute = false;
        }

        // The latch allows only one GameOver per round until ManagerNivel.Start clears it.
        if (derrota || victoria)
        {
            if (!checkGameOver)
            {
                checkGameOver = true;
                StartCoroutine(GameOver());
            }
        }

        //QUITAR MENSAJES DERROTA,VICTORIA
        if (MenuPrincipal.gameObject.activeSelf || MenuNiveles.gameObject.activeSelf || MenuNiveles2.gameObject.activeSelf || MenuNiveles3.gameObject.activeSelf)
        {
            Lose.gameObject.SetActive(false);
            Win.gameObject.SetActive(false);
        }

        // Leaving to the main menu stops the music and clears musicaIniciada so the level menu
        // starts it again.
        if (MenuPrincipal.gameObject.activeSelf)
        {
            Deaths.gameObject.SetActive(false);
            audiosourceMusica.Stop();
            musicaIniciada = false;
        }
        else
        {
            Deaths.gameObject.SetActive(true);
        }

        if (MenuCreditos.gameObject.activeSelf)
        {
            Deaths.gameObject.SetActive(false);
        }

        if (MenuNiveles.gameObject.activeSelf && !musicaIniciada)
        {
            audiosourceMusica.Play();
            musicaIniciada = true;
        }

        // Escape opens the exit menu and, through exitbool, freezes the level body.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MenuExit.gameObject.SetActive(true);
            exitbool = true;
        }
    }

    IEnumerator GameOver()
    {
        if (derrota)
        {
            Lose.gameObject.SetActive(true);
        }
        else if (victoria)
        {
            Win.gameObject.SetActive(true);
        }

        // The flags stay set during the wait, so ManagerNivel keeps the body kinematic.
        yield return new WaitForSeconds(2);
        Lose.gameObject.SetActive(false);
        Win.gameObject.SetActive(false);

        // If a menu was opened during the wait, no level changes and the ad counters are
        // untouched.
        if (!MenuPrincipal.gameObject.activeSelf && !MenuNiveles.gameObject.activeSelf && !MenuNiveles2.gameObject.activeSelf && !MenuNiveles3.gameObject.activeSelf)
        {
            if (derrota)
            {
                MostrarIntersticial(1);
                // Deactivating then reactivating the same child fires its ManagerNivel.OnEnable,
                // which reruns Start and resets the round, flags and latch.
                Niveles.GetChild(nivelActual).gameObject.SetActive(false);
                Niveles.GetChild(nivelActual).gameObject.SetActive(true);
            }
            else if (victoria)
            {
                MostrarIntersticial(0);
                Niveles.GetChild(nivelActual).gameObject.SetActive(false);
                // Activating the next child runs its OnEnable, so that level resets itself and
                // writes its own nivel into nivelActual.
                Niveles.GetChild(nivelActual + 1).gameObject.SetActive(true);
            }
        }
    }

    public void CargarNiveles()
    {
        nivelesDesbloqueados = PlayerPrefs.GetInt("nivelesDesbloqueados");

        // Level i maps to button i in the first panel, i-10 in the second and i-20 in the third;
        // level 14 is MenuNiveles2 child 4. With nivelesDesbloqueados at 3, buttons 1 to 3 are
        // interactable and 4 to 30 are not.
        for (int i = 1; i <= 30; i++)
        {
            if(i <= 10)
            {
                btnnivel = MenuNiveles.GetChild(i).GetComponent<Button>();
            }
            else if(i <= 20)
            {
                btnnivel = MenuNiveles2.GetChild(i-10).GetComponent<Button>();
            }
            else if (i <= 30)
            {
                btnnivel = MenuNiveles3.GetChild(i-20).GetComponent<Button>();
            }
            if (i <= nivelesDesbloqueados)
            {
                btnnivel.interactable = true;
            }
            else
            {
                btnnivel.interactable = false;
            }
        }
    }

    public void Exit()
    {
        Application.Quit();
    }

    public void CambiarFalse()
    {
        exitbool = false;
    }

    public void abrir_url(string url)
    {
        Application.OpenURL(url);
    }

    /// <summary>
    /// num 0 counts a win and 1 a loss; other values do nothing. From fresh counters, three wins
    /// show an ad on the third (3→2→1→0), while two losses in between only bring the loss counter
    /// to 3.
    /// </summary>
    public void MostrarIntersticial(int num)
    {
        if (num == 0)
        {
            intersticialVictorias--;
            if (intersticialVictorias <= 0)
            {
                EasyGoogleMobileAds.GetInterstitialManager().ShowInterstitial();
                intersticialVictorias = 3;
                intersticialDerrotas = 5;
            }
        }
        else if (num == 1)
        {
            intersticialDerrotas--;
            if (intersticialDerrotas <= 0)
            {
                EasyGoogleMobileAds.GetInterstitialManager().ShowInterstitial();
                intersticialVictorias = 3;
                intersticialDerrotas = 5;
            }
        }
    }
}
