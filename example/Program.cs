using System;
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds;
using UnityEngine;
using UnityEngine.UI;

// The host's loop: builds the scene, then plays a short session as a player would, one step and
// one frame at a time, printing the game's state after each, until the game quits. PlayerPrefs go
// to PlayerPrefs.txt in the working directory, so a second run goes on from the saved progress.
var escena = new Scene();
var general = escena.general;
var pasos = new List<(string nombre, Action accion)>
{
    ("Start on the main menu", () => { }),
    ("Level menu opened", escena.AbrirMenuNiveles),
    ("Level 1 button pressed", () => escena.Jugar(1)),
};
for (int n = 1; n <= 3; n++)
{
    int nivel = n;
    pasos.Add(("Goal of level " + nivel + " reached", () => escena.Llegar(nivel)));
    pasos.Add(("Two seconds later", () => Scene.Esperar(2)));
}
pasos.Add(("Spikes hit on level 4", () => escena.Chocar(4, escena.Espinas(4))));
pasos.Add(("Two seconds later", () => Scene.Esperar(2)));
pasos.Add(("Escape pressed", () => Input.keysDown.Add(KeyCode.Escape)));
pasos.Add(("Exit dialog closed with CambiarFalse", () =>
{
    general.CambiarFalse();
    general.MenuExit.gameObject.SetActive(false);
}));
pasos.Add(("Link opened with abrir_url", () => general.abrir_url("https://example.com/")));
pasos.Add(("Exit pressed", general.Exit));

for (int i = 0; !Application.isQuitting; i++)
{
    pasos[i].accion();
    Engine.Frame(0.1f);
    Console.WriteLine(pasos[i].nombre + ": " + Estado());
}
Console.WriteLine("The application quit.");

string Estado()
{
    var deaths = general.Deaths.gameObject.activeSelf ? general.Deaths.GetChild(0).GetComponent<Text>().text : "counter hidden";
    var mensaje = general.Win.gameObject.activeSelf ? "WIN" : general.Lose.gameObject.activeSelf ? "LOSE" : "none";
    var nivel = Enumerable.Range(0, 32).Where(i => escena.Nivel(i).gameObject.activeSelf).Select(i => "level " + i).FirstOrDefault() ?? "no level";
    var botones = new[] { general.MenuNiveles, general.MenuNiveles2, general.MenuNiveles3 }
        .Sum(menu => Enumerable.Range(1, 10).Count(i => menu.GetChild(i).GetComponent<Button>().interactable));
    var musica = ManagerGeneral.audiosourceMusica.isPlaying && !ManagerGeneral.audiosourceMusica.mute ? "plays" : "silent";
    var dialogo = general.MenuExit.gameObject.activeSelf ? " | exit dialog open" : "";
    return $"{deaths} | message {mensaje} | {nivel} active | {ManagerGeneral.nivelesDesbloqueados} unlocked, {botones} buttons enabled | music {musica} | ads shown {InterstitialClient.adsShown}{dialogo}";
}
