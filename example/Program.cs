/*
 * Drives a scripted session against the scene. Each step calls into Scene or ManagerGeneral, then
 * Paso advances one 0.1-second frame and prints a summary line built by Estado from the objects'
 * active flags, texts and counters.
 */
using System;
using System.Linq;
using GoogleMobileAds;
using UnityEngine;
using UnityEngine.UI;

// The host's part: builds the scene, then plays a short session as a player would, a frame after
// each step, printing the game's state. PlayerPrefs go to PlayerPrefs.txt in the working directory,
// so a second run goes on from the saved progress.
var escena = new Scene();
var general = escena.general;
Paso("Start on the main menu");
escena.AbrirMenuNiveles();
Paso("Level menu opened");
escena.Jugar(1);
Paso("Level 1 button pressed");
for (int nivel = 1; nivel <= 3; nivel++)
{
    escena.Llegar(nivel);
    Paso("Goal of level " + nivel + " reached");
    // Esperar(2) runs 2 × 10 = 20 frames of 0.1 s before the next step.
    Scene.Esperar(2);
    Paso("Two seconds later");
}
// Espinas(4) is child 5 of level 4, and the collision goes straight to that level's balloon.
escena.Chocar(4, escena.Espinas(4));
Paso("Spikes hit on level 4");
Scene.Esperar(2);
Paso("Two seconds later");
// The key is queued before Paso so that its frame sees it pressed.
Input.keysDown.Add(KeyCode.Escape);
Paso("Escape pressed");
general.CambiarFalse();
general.MenuExit.gameObject.SetActive(false);
Paso("Exit dialog closed with CambiarFalse");
general.abrir_url("https://example.com/");
Paso("Link opened with abrir_url");
general.Exit();
Console.WriteLine("Exit pressed: " + (Application.isQuitting ? "the application quits" : "still running"));

void Paso(string nombre)
{
    // A frame runs before printing, so the line shows the step's effect.
    Engine.Frame(0.1f);
    Console.WriteLine(nombre + ": " + Estado());
}

string Estado()
{
    var deaths = general.Deaths.gameObject.activeSelf ? general.Deaths.GetChild(0).GetComponent<Text>().text : "counter hidden";
    var mensaje = general.Win.gameObject.activeSelf ? "WIN" : general.Lose.gameObject.activeSelf ? "LOSE" : "none";
    // Scans the 32 level objects and names the first active one, or prints "no level" if none is
    // active.
    var nivel = Enumerable.Range(0, 32).Where(i => escena.Nivel(i).gameObject.activeSelf).Select(i => "level " + i).FirstOrDefault() ?? "no level";
    var botones = new[] { general.MenuNiveles, general.MenuNiveles2, general.MenuNiveles3 }
        .Sum(menu => Enumerable.Range(1, 10).Count(i => menu.GetChild(i).GetComponent<Button>().interactable));
    var musica = ManagerGeneral.audiosourceMusica.isPlaying && !ManagerGeneral.audiosourceMusica.mute ? "plays" : "silent";
    var dialogo = general.MenuExit.gameObject.activeSelf ? " | exit dialog open" : "";
    return $"{deaths} | message {mensaje} | {nivel} active | {ManagerGeneral.nivelesDesbloqueados} unlocked, {botones} buttons enabled | music {musica} | ads shown {InterstitialClient.adsShown}{dialogo}";
}
