// The loader's and the game's part over the stand-ins: loads the plug-in as BepInEx does (a GameObject,
// AddComponent<Plugin>, its config file in the given folder) and builds one small world around the local
// player: a wood chest, a barrel, another player's chest, a chest 60 m away and a chest behind a sign.
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using BepInEx.Logging;
using UnityEngine;

namespace ContainerCustomizer.Example;

public class World : IDisposable
{
    public const long LocalPlayerId = 1001, OtherPlayerId = 2002, LocalSessionId = 77;
    public const float EyeHeight = 1.5f;

    public Player Player { get; private set; }
    public GameCamera GameCamera { get; private set; }
    public Camera Camera => Camera.main;
    public Chat Chat { get; private set; }
    public InventoryGui InventoryGui { get; private set; }
    public Container Chest { get; private set; }
    public Container Barrel { get; private set; }
    public Container Other { get; private set; }
    public Container Far { get; private set; }
    public Container Signed { get; private set; }
    public GameObject Sign { get; private set; }
    public GameObject PluginObject { get; private set; }
    public Plugin Plugin { get; private set; }
    public string ConfigFolder { get; private set; }
    public bool Server { get; private set; }
    // Every line the loader's log event carried since Load, printed as BepInEx prints them.
    public List<string> Log { get; } = new List<string>();

    // Aim targets by name, the containers first (chest, barrel, other, far, signed), then the sign.
    public Dictionary<string, GameObject> Targets { get; } = new Dictionary<string, GameObject>();
    public IEnumerable<Container> Containers => new[] { Chest, Barrel, Other, Far, Signed };
    public string ConfigFile => Path.Combine(ConfigFolder, Plugin.Guid + ".cfg");

    private World() { }

    // Loads the plug-in (in batch mode when server), then spawns the world, as the game does after its
    // main menu: the containers' Awake runs with the patches already installed.
    public static World Load(string configFolder, bool server)
    {
        var world = new World { ConfigFolder = Path.GetFullPath(configFolder), Server = server };
        ManualLogSource.Written += world.OnLog;
        Directory.CreateDirectory(world.ConfigFolder);
        Paths.ConfigPath = world.ConfigFolder;
        Application.isBatchMode = server;
        ResetGame();
        world.PluginObject = new GameObject("BepInEx_Manager");
        world.Plugin = world.PluginObject.AddComponent<Plugin>();
        world.Build();
        return world;
    }

    private void OnLog(string level, string source, string text) => Log.Add(ManualLogSource.Format(level, source, text));

    // The game's static state that outlives its objects: open UI, the peer's session, words, fonts.
    private static void ResetGame()
    {
        Console.SetVisible(false); Menu.SetVisible(false); TextInput.SetVisible(false);
        ZDO.LocalSessionId = LocalSessionId;
        Localization loc = Localization.instance;
        loc.SetLanguage("English");
        foreach (var (language, words) in Words)
            for (int i = 0; i < words.Length; i += 2) loc.AddWord(language, words[i], words[i + 1]);
        // One Chinese-capable OS font, so the plug-in's Chinese UI font path finds it.
        if (!Font.InstalledFontNames.Contains("Noto Sans CJK SC")) Font.InstalledFontNames.Add("Noto Sans CJK SC");
    }

    private static readonly (string, string[])[] Words =
    {
        ("English", new[] { "item_wood", "Wood", "item_ironore", "Iron ore", "item_copperore", "Copper ore", "item_iron", "Iron",
            "item_resin", "Resin", "item_stone", "Stone", "item_coal", "Coal", "piece_chest_wood", "Chest", "piece_barrel", "Barrel",
            "piece_sign", "Sign" }),
        ("French", new[] { "item_wood", "Bois", "item_ironore", "Minerai de fer", "item_copperore", "Minerai de cuivre",
            "item_iron", "Fer", "item_resin", "Résine", "piece_chest_wood", "Coffre", "piece_barrel", "Tonneau" }),
        ("Russian", new[] { "item_wood", "Древесина", "item_ironore", "Железная руда", "item_copperore", "Медная руда",
            "item_iron", "Железо", "item_resin", "Смола", "piece_chest_wood", "Сундук", "piece_barrel", "Бочка" }),
        ("Chinese", new[] { "item_wood", "木头", "item_ironore", "铁矿石", "item_copperore", "铜矿石", "item_iron", "铁",
            "item_resin", "树脂", "piece_chest_wood", "箱子", "piece_barrel", "木桶" }),
    };

    private void Build()
    {
        new GameObject("Chat").AddComponent<Chat>();
        Chat = Chat.instance;
        InventoryGui = new GameObject("InventoryGui").AddComponent<InventoryGui>();
        Player = Player.CreateLocal(LocalPlayerId, Vector3.zero);
        GameCamera = GameCamera.Create();
        // Close behind the player's eyes, so the 5 m interaction ray reaches containers about 2 m away.
        GameCamera.m_distance = 1.5f;
        Look(new Vector3(0f, EyeHeight, 2f));

        Chest = Spawn("piece_chest_wood", "$piece_chest_wood", new Vector3(0f, 0f, 2.2f), LocalPlayerId, false,
            ("$item_wood", 50), ("$item_resin", 20), ("$item_stone", 30));
        Barrel = Spawn("piece_barrel", "$piece_barrel", new Vector3(2.2f, 0f, 0f), LocalPlayerId, true,
            ("$item_ironore", 30), ("$item_copperore", 12));
        Other = Spawn("piece_chest_wood", "$piece_chest_wood", new Vector3(0f, 0f, -2.2f), OtherPlayerId, false, ("$item_iron", 10));
        Far = Spawn("piece_chest_wood", "$piece_chest_wood", new Vector3(42f, 0f, 42f), LocalPlayerId, false, ("$item_ironore", 5));
        Signed = Spawn("piece_chest_wood", "$piece_chest_wood", new Vector3(-2.6f, 0f, 0f), LocalPlayerId, false,
            ("$item_coal", 40), ("$item_wood", 10));
        // A sign board standing between the player and the signed chest: 1 m wide, from 0.5 to 1.3 m high.
        Sign = new GameObject("sign");
        Sign.transform.position = new Vector3(-1.4f, 0f, 0f);
        Sign.AddComponent<Piece>().m_name = "$piece_sign";
        BoxCollider board = Sign.AddComponent<BoxCollider>();
        board.center = new Vector3(0f, 0.9f, 0f); board.size = new Vector3(0.06f, 0.8f, 1f);
        Targets["chest"] = Chest.gameObject; Targets["barrel"] = Barrel.gameObject; Targets["other"] = Other.gameObject;
        Targets["far"] = Far.gameObject; Targets["signed"] = Signed.gameObject; Targets["sign"] = Sign;
    }

    // A container piece: Piece, ZNetView with its ZDO, Container with items, a mesh and a box collider.
    // Chests are 1.4 x 0.9 x 0.8 m boxes, barrels 16-sided cylinders 0.9 across and 1.1 high, each
    // standing on its pivot and facing the player (local +z towards the origin).
    private Container Spawn(string name, string token, Vector3 position, long creator, bool barrel, params (string, int)[] items)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        Vector3 toPlayer = new Vector3(-position.x, 0f, -position.z);
        go.transform.rotation = Quaternion.LookRotation(toPlayer.sqrMagnitude > 0f ? toPlayer : Vector3.forward);
        Piece piece = go.AddComponent<Piece>();
        piece.m_name = token; piece.SetCreator(creator);
        var zdo = new ZDO();
        zdo.SetOwner(OtherPlayerId);
        go.AddComponent<ZNetView>().SetZDO(zdo);
        Vector3 size = barrel ? new Vector3(0.9f, 1.1f, 0.9f) : new Vector3(1.4f, 0.9f, 0.8f);
        go.AddComponent<MeshFilter>().sharedMesh = barrel ? Cylinder(0.45f, size.y, 16) : Box(size);
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "wood" };
        BoxCollider collider = go.AddComponent<BoxCollider>();
        collider.center = new Vector3(0f, size.y / 2f, 0f); collider.size = size;
        Container container = go.AddComponent<Container>();
        container.m_name = token;
        foreach (var (item, stack) in items) container.GetInventory().AddItem(item, stack);
        return container;
    }

    private static Mesh Box(Vector3 size)
    {
        var vertices = new Vector3[8];
        for (int i = 0; i < 8; i++)
            vertices[i] = new Vector3(((i & 1) == 0 ? -0.5f : 0.5f) * size.x, (i & 2) == 0 ? 0f : size.y, ((i & 4) == 0 ? -0.5f : 0.5f) * size.z);
        int[] triangles = { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7 };
        var mesh = new Mesh { name = "chest", vertices = vertices, triangles = triangles };
        mesh.RecalculateNormals();
        return mesh;
    }

    private static Mesh Cylinder(float radius, float height, int sides)
    {
        var vertices = new Vector3[sides * 2 + 2];
        var triangles = new List<int>();
        vertices[sides * 2] = Vector3.zero; vertices[sides * 2 + 1] = new Vector3(0f, height, 0f);
        for (int i = 0; i < sides; i++)
        {
            float angle = i * Mathf.PI * 2f / sides;
            vertices[i * 2] = new Vector3(Mathf.Cos(angle) * radius, 0f, Mathf.Sin(angle) * radius);
            vertices[i * 2 + 1] = vertices[i * 2] + new Vector3(0f, height, 0f);
            int a = i * 2, b = (i + 1) % sides * 2;
            triangles.AddRange(new[] { a, a + 1, b, b, a + 1, b + 1, sides * 2, a, b, sides * 2 + 1, b + 1, a + 1 });
        }
        var mesh = new Mesh { name = "barrel", vertices = vertices, triangles = triangles.ToArray() };
        mesh.RecalculateNormals();
        return mesh;
    }

    // Turns the player (about y) and the camera towards a point, the camera at its distance behind the eyes.
    public void Look(Vector3 point)
    {
        Vector3 eye = Player.transform.position + Vector3.up * EyeHeight;
        Vector3 direction = (point - eye).normalized;
        if (direction.sqrMagnitude < 1e-6f) return;
        Vector3 flat = new Vector3(direction.x, 0f, direction.z);
        if (flat.sqrMagnitude > 1e-6f) Player.transform.rotation = Quaternion.LookRotation(flat);
        GameCamera.transform.rotation = Quaternion.LookRotation(direction);
        GameCamera.transform.position = eye - direction * GameCamera.m_distance;
    }

    // The middle of a target's collider, or a point high above the player for "sky".
    public Vector3 AimPoint(string target)
    {
        if (!Targets.TryGetValue(target, out GameObject go))
            return Player.transform.position + new Vector3(0f, 50f, 10f);
        BoxCollider box = go.GetComponent<BoxCollider>();
        return box != null ? box.bounds.center : go.transform.position;
    }

    // Unload: destroying the plug-in's GameObject runs Plugin.OnDestroy; the log stops being captured.
    public void Dispose()
    {
        if (PluginObject != null) UnityEngine.Object.Destroy(PluginObject);
        ManualLogSource.Written -= OnLog;
    }
}
