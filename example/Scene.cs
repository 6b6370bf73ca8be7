using UnityEngine;
using UnityEngine.UI;

/// <summary>The host's part: the scene the scripts expect, in blank objects, and what its buttons and physics do.</summary>
public class Scene
{
    public readonly ManagerGeneral general;

    public Scene()
    {
        // Built under an inactive root, so the scripts' fields are set before their Awake.
        var canvas = new GameObject("Canvas");
        canvas.SetActive(false);
        general = canvas.AddComponent<ManagerGeneral>();
        var raiz = canvas.transform;
        general.MenuPrincipal = Hijo(raiz, "MenuPrincipal");
        general.MenuNiveles = MenuDeNiveles(raiz, "MenuNiveles");
        general.MenuNiveles2 = MenuDeNiveles(raiz, "MenuNiveles2");
        general.MenuNiveles3 = MenuDeNiveles(raiz, "MenuNiveles3");
        general.MenuCreditos = Hijo(raiz, "MenuCreditos", false);
        general.MenuExit = Hijo(raiz, "MenuExit", false);
        general.Musica = Hijo(raiz, "Musica");
        general.Musica.gameObject.AddComponent<AudioSource>();
        general.Efectos = Hijo(raiz, "Efectos");
        general.Efectos.gameObject.AddComponent<AudioSource>();
        general.Deaths = Hijo(raiz, "Deaths");
        Hijo(general.Deaths, "Texto").gameObject.AddComponent<Text>();
        general.Win = Hijo(raiz, "Win", false);
        general.Lose = Hijo(raiz, "Lose", false);
        general.Niveles = Hijo(raiz, "Niveles");
        for (int i = 0; i <= 31; i++)
        {
            var nivel = Hijo(general.Niveles, "Nivel" + i, false);
            var globo = Hijo(nivel, "Globo").gameObject;
            globo.AddComponent<Animator>();
            globo.AddComponent<Rigidbody2D>();
            var manager = globo.AddComponent<ManagerNivel>();
            manager.nivel = i;
            manager.meta = Hijo(nivel, "Meta", tag: "meta", y: 100);
            manager.puntoMeta1 = Hijo(nivel, "puntoMeta1", x: 30, y: 40);
            manager.puntoMeta2 = Hijo(nivel, "puntoMeta2", x: -30, y: 40);
            manager.puntoMeta3 = Hijo(nivel, "puntoMeta3", y: 60);
            Hijo(nivel, "Espinas", tag: "espinas");
        }
        canvas.SetActive(true);
    }

    static Transform Hijo(Transform padre, string nombre, bool activo = true, string tag = "Untagged", float x = 0, float y = 0)
    {
        var objeto = new GameObject(nombre) { tag = tag };
        objeto.transform.SetParent(padre);
        objeto.transform.position = new Vector3(x, y, 0);
        objeto.SetActive(activo);
        return objeto.transform;
    }

    /// <summary>A level menu: child 0 is its back button, children 1-10 its level buttons.</summary>
    static Transform MenuDeNiveles(Transform padre, string nombre)
    {
        var menu = Hijo(padre, nombre, false);
        for (int i = 0; i <= 10; i++)
        {
            var hijo = Hijo(menu, nombre + "_" + i);
            if (i > 0) hijo.gameObject.AddComponent<Button>();
        }
        return menu;
    }

    public Transform Nivel(int nivel) => general.Niveles.GetChild(nivel);
    public Transform Globo(int nivel) => Nivel(nivel).GetChild(0);
    public Transform Meta(int nivel) => Nivel(nivel).GetChild(1);
    public Transform Espinas(int nivel) => Nivel(nivel).GetChild(5);

    /// <summary>The main menu's play button: the main menu off, the level menu on.</summary>
    public void AbrirMenuNiveles()
    {
        general.MenuPrincipal.gameObject.SetActive(false);
        general.MenuNiveles.gameObject.SetActive(true);
        general.CargarNiveles();
    }

    /// <summary>A level button: its menu off, the level on.</summary>
    public void Jugar(int nivel)
    {
        general.MenuNiveles.gameObject.SetActive(false);
        general.MenuNiveles2.gameObject.SetActive(false);
        general.MenuNiveles3.gameObject.SetActive(false);
        Nivel(nivel).gameObject.SetActive(true);
    }

    /// <summary>The player holds the mouse on the goal until the balloon reaches it.</summary>
    public void Llegar(int nivel)
    {
        Input.mousePosition = Meta(nivel).position;
        Input.mouseButtons.Add(0);
        for (int frame = 0; frame < 100 && !Globo(nivel).position.Equals(Input.mousePosition); frame++) Engine.Frame(0.1f);
        Input.mouseButtons.Remove(0);
        Chocar(nivel, Meta(nivel));
    }

    /// <summary>What the physics would report when the balloon touches another object.</summary>
    public void Chocar(int nivel, Transform otro)
    {
        Globo(nivel).gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = otro.gameObject });
    }

    public static void Esperar(float segundos)
    {
        for (int frame = 0; frame < segundos * 10; frame++) Engine.Frame(0.1f);
    }
}
