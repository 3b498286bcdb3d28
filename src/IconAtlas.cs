/*
 * Cuts 128×128 icon textures out of one embedded RGBA atlas and holds the icon tables that the
 * picker and search read. The atlas stacks three blocks of RowsPerMode rows by 16 columns:
 * pictograms, original emoji, and a third emoji block used by every other mode. EnsureLoaded reads
 * the raw bytes once and latches failure. Get maps an icon string to its cell, copies that cell
 * into its own texture and caches it under a mode-unique id. Dispose destroys every texture made
 * here and clears the failure latch, so the next Get loads the atlas again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace ContainerCustomizer
{
    internal static class IconAtlas
    {
        /// <summary>
        /// Edge length in pixels of one icon cell; atlas size, cell offsets and the byte-size check
        /// all scale with it, so changing it needs a matching atlas.
        /// </summary>
        private const int CellSize = 128;
        /// <summary>
        /// Cells per atlas row; an icon's column is index % Columns and its row within a block is
        /// index / Columns.
        /// </summary>
        private const int Columns = 16;
        /// <summary>
        /// Loaded atlas, kept readable after Apply so Get can call GetPixels on it; null until
        /// EnsureLoaded succeeds.
        /// </summary>
        private static Texture2D _atlas;
        /// <summary>
        /// Per-icon textures keyed by block * Emoji.Length + index, so the same index in different
        /// modes never collides.
        /// </summary>
        private static readonly Dictionary<int, Texture2D> Icons = new Dictionary<int, Texture2D>();
        /// <summary>
        /// Set when loading failed, so later Get calls return null at once instead of reading the
        /// resource again; only Dispose clears it.
        /// </summary>
        private static bool _failed;

        /// <summary>
        /// Icons for IconMode.Pictogram; the position in this array picks the cell in block 0, so
        /// the order must match the atlas, and its 16 entries fill only the first row of that
        /// block.
        /// </summary>
        internal static readonly string[] Pictograms =
        {
            "◆", "✦", "✚", "⬟", "☼", "☾", "⚒", "⚔",
            "⚓", "♜", "❖", "✿", "♠", "♣", "♦", "♥"
        };

        internal static readonly string[] Emoji =
        {
            "🪵", "🪨", "⚒\uFE0F", "🗡\uFE0F", "🏹", "🛡\uFE0F", "🍖", "🐟",
            "🍯", "🌾", "💎", "🪙", "🔥", "🧪", "🧵", "📦",
            "🌲", "🍃", "🌱", "🫐", "🍄", "🥕", "🌰", "🥘",
            "🍞", "🍺", "🦴", "🪶", "🐗", "🐺", "🐝", "🥚",
            "🧶", "🧱", "🪑", "⛵", "🗝\uFE0F", "🏆", "💰", "👑",
            "✨", "🔮", "❄\uFE0F", "💧", "🌿", "🧭", "🔨", "⛏\uFE0F",
            "🔩", "🐾", "👹", "⚙\uFE0F", "🎆",
            "v:copper", "v:tin", "v:bronze", "v:iron", "v:silver", "v:blackmetal", "v:flametal", "v:ingots", "v:scrap",
            "v:coal", "v:coalbag", "v:obsidian", "v:flint", "v:marble", "v:furs", "v:deer", "v:troll", "v:wolf", "v:lox", "v:bear",
            "v:finewood", "v:corewood", "v:ancient", "v:yggwood", "v:resin", "v:tar", "v:leather", "v:flax", "v:linen", "v:chain",
            "v:surtling", "v:blackcore", "v:eitr", "v:sap", "v:tissue",
            "v:carrotseed", "v:turnipseed", "v:onionseed", "v:barley", "v:flaxseed", "v:seedpile", "v:seedbag",
            "v:grimoire", "v:rune", "v:staff",
            "v:soup", "v:skewer", "v:rawmeat", "v:forge",
            "v:weapons", "v:tools", "v:armor", "v:totems", "v:money",
            "v:arrwood", "v:arrflint", "v:arrbronze", "v:arriron", "v:arrsilver", "v:arrfire", "v:arrpoison",
            "v:arrfrost", "v:arrobsid", "v:arrneedle", "v:arrshell", "v:arrchar", "v:quiver"
        };

        /// <summary>
        /// Category of each Emoji entry at the same index; IconSearch.Select compares it with the
        /// chosen group unless the group is "all".
        /// </summary>
        internal static readonly string[] EmojiGroups = new[] { "materials", "materials", "craft", "equipment", "equipment", "equipment", "food", "food", "food", "nature", "materials", "materials", "craft", "food", "craft", "craft", "materials", "nature", "nature", "nature", "nature", "nature", "food", "food", "food", "food", "materials", "materials", "materials", "materials", "creatures", "food", "materials", "materials", "craft", "equipment", "craft", "creatures", "materials", "creatures", "mystic", "mystic", "mystic", "nature", "nature", "equipment", "equipment", "materials", "materials", "materials", "creatures", "craft", "craft", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "materials", "craft", "craft", "craft", "craft", "craft", "craft", "mystic", "mystic", "mystic", "mystic", "mystic", "nature", "nature", "nature", "nature", "nature", "nature", "nature", "mystic", "mystic", "mystic", "food", "food", "food", "craft", "equipment", "equipment", "equipment", "mystic", "materials", "equipment", "equipment", "equipment", "equipment", "equipment", "equipment", "equipment", "equipment", "equipment", "equipment", "equipment", "equipment", "equipment" };
        /// <summary>
        /// Finer type of each Emoji entry at the same index, filtered in IconSearch.Select unless
        /// the type is "all".
        /// </summary>
        internal static readonly string[] EmojiTypes = new[] { "wood_resource", "stone", "components", "weapons", "ammo", "armor", "meals", "fishing", "rawfood", "seeds", "precious", "ore_metal", "misc", "potions", "components", "misc", "wood_resource", "plants", "seeds", "plants", "plants", "seeds", "rawfood", "meals", "meals", "potions", "bones", "bones", "hides", "hides", "monster", "rawfood", "hides", "stone", "misc", "utility", "quest", "trophies", "precious", "trophies", "magic", "magic", "magic", "plants", "plants", "utility", "tools", "ore_metal", "ore_metal", "hides", "monster", "components", "misc", "ore_metal", "ore_metal", "ore_metal", "ore_metal", "ore_metal", "ore_metal", "ore_metal", "ore_metal", "ore_metal", "coal_stone", "coal_stone", "coal_stone", "coal_stone", "coal_stone", "hides", "hides", "hides", "hides", "hides", "hides", "wood_resource", "wood_resource", "wood_resource", "wood_resource", "components", "components", "components", "components", "components", "components", "magic_resources", "magic_resources", "magic_resources", "magic_resources", "magic_resources", "seeds", "seeds", "seeds", "seeds", "seeds", "seeds", "seeds", "magic", "magic", "magic", "meals", "meals", "rawfood", "components", "weapons", "tools", "armor", "totems", "precious", "arrows", "arrows", "arrows", "arrows", "arrows", "arrows", "arrows", "arrows", "arrows", "arrows", "arrows", "arrows", "arrows" };
        /// <summary>
        /// French display names by Emoji index; IconSearch folds these, the English names and the
        /// aliases into one search text per icon, whatever the selected language.
        /// </summary>
        internal static readonly string[] EmojiNamesFr = new[] { "Bois", "Pierre", "Forge", "Épées", "Arcs", "Boucliers", "Viande cuite", "Poissons", "Miel", "Céréales", "Gemmes", "Pièces", "Feu", "Potions", "Fil", "Stockage", "Arbres", "Feuilles", "Semis", "Baies", "Champignons", "Légumes", "Noix", "Ragoûts", "Pain", "Hydromel", "Os", "Plumes", "Sangliers", "Loups", "Insectes", "Œufs", "Laine", "Matériaux de construction", "Mobilier", "Bateaux", "Clés", "Trophées", "Trésors", "Boss", "Magie", "Cristaux", "Givre", "Eau", "Plantes", "Exploration", "Outils", "Minerais", "Métaux", "Peaux et cuir", "Butin de monstres", "Composants", "Divers", "Cuivre", "Étain", "Bronze", "Fer", "Argent", "Sombracier", "Flametal", "Lingots assortis", "Ferraille", "Morceaux de charbon", "Sac de charbon", "Obsidienne", "Silex", "Marbre noir", "Fourrures assorties", "Peau de cerf", "Peau de troll", "Peau de loup", "Peau de lox", "Peau d’ours", "Bois précieux", "Bois robuste", "Écorce ancienne", "Bois d’Yggdrasil", "Résine", "Goudron", "Morceaux de cuir", "Lin", "Fil de lin", "Chaîne", "Cœur de Surtling", "Cœur noir", "Eitr raffiné", "Sève", "Tissu mou", "Graines de carotte", "Graines de navet", "Graines d’oignon", "Orge", "Graines de lin", "Tas de graines", "Sac de graines", "Grimoire", "Rune gravée", "Bâton magique", "Soupe", "Brochette", "Viande crue", "Forge et enclume", "Armes assorties", "Outils assortis", "Armures", "Totems métalliques", "Monnaie", "Flèche en bois", "Flèche en silex", "Flèche en bronze", "Flèche en fer", "Flèche en argent", "Flèche enflammée", "Flèche empoisonnée", "Flèche de givre", "Flèche en obsidienne", "Flèche en dard de moustique", "Flèche en carapace", "Flèche carbonisée", "Carquois assorti" };
        /// <summary>
        /// English names at the same index; like the French ones they are always part of the search
        /// text.
        /// </summary>
        internal static readonly string[] EmojiNamesEn = new[] { "Wood", "Stone", "Forge", "Swords", "Bows", "Shields", "Cooked meat", "Fish", "Honey", "Grain", "Gems", "Coins", "Fire", "Potions", "Thread", "Storage", "Trees", "Leaves", "Seedlings", "Berries", "Mushrooms", "Vegetables", "Nuts", "Stews", "Bread", "Mead", "Bones", "Feathers", "Boars", "Wolves", "Insects", "Eggs", "Wool", "Building materials", "Furniture", "Boats", "Keys", "Trophies", "Treasure", "Bosses", "Magic", "Crystals", "Frost", "Water", "Plants", "Exploration", "Tools", "Ore", "Metals", "Hides and leather", "Monster loot", "Components", "Miscellaneous", "Copper", "Tin", "Bronze", "Iron", "Silver", "Black metal", "Flametal", "Mixed ingots", "Scrap iron", "Coal chunks", "Charcoal bag", "Obsidian", "Flint", "Black marble", "Mixed furs", "Deer hide", "Troll hide", "Wolf pelt", "Lox pelt", "Bear pelt", "Fine wood", "Core wood", "Ancient bark", "Yggdrasil wood", "Resin", "Tar", "Leather scraps", "Flax", "Linen thread", "Chain", "Surtling core", "Black core", "Refined Eitr", "Sap", "Soft tissue", "Carrot seeds", "Turnip seeds", "Onion seeds", "Barley", "Flax seeds", "Mixed seeds", "Seed sack", "Spellbook", "Runestone", "Magic staff", "Soup", "Skewer", "Raw meat", "Forge and anvil", "Assorted weapons", "Assorted tools", "Armor", "Metal totems", "Money", "Wood arrow", "Flinthead arrow", "Bronzehead arrow", "Ironhead arrow", "Silver arrow", "Fire arrow", "Poison arrow", "Frost arrow", "Obsidian arrow", "Needle arrow", "Carapace arrow", "Charred arrow", "Mixed quiver" };
        /// <summary>
        /// Extra space-separated search words per Emoji index, mixing languages; IconSearch
        /// normalizes them, so accents, case and trailing spaces here do not matter. Every parallel
        /// table must keep one entry per Emoji entry, because IconSearch reads them by Emoji
        /// position.
        /// </summary>
        internal static readonly string[] EmojiAliases = new[] { "materials wood_resource", "materials stone", "craft components", "equipment weapons", "equipment ammo", "equipment armor", "food meals", "food fishing", "food rawfood", "nature seeds", "materials precious", "materials ore_metal", "craft misc flamme flame", "food potions", "craft components", "craft misc", "materials wood_resource", "nature plants", "nature seeds pousse semis sprout seedling", "nature plants", "nature plants", "nature seeds", "food rawfood", "food meals", "food meals", "food potions", "materials bones", "materials bones", "materials hides peau peaux pelage fourrure hide fur pelt", "materials hides peau peaux pelage fourrure hide fur pelt", "creatures monster", "food rawfood", "materials hides peau peaux pelage fourrure hide fur pelt", "materials stone", "craft misc", "equipment utility", "craft quest", "creatures trophies", "materials precious", "creatures trophies", "mystic magic", "mystic magic", "mystic magic", "nature plants", "nature plants", "equipment utility", "equipment tools", "materials ore_metal", "materials ore_metal", "materials hides peau peaux pelage fourrure hide fur pelt", "creatures monster", "craft components", "craft misc", "minerai minerais metal metaux ore ores ingot lingot forge ", "minerai minerais metal metaux ore ores ingot lingot forge ", "minerai minerais metal metaux ore ores ingot lingot forge ", "minerai minerais metal metaux ore ores ingot lingot forge ", "minerai minerais metal metaux ore ores ingot lingot forge ", "minerai minerais metal metaux ore ores ingot lingot forge ", "minerai minerais metal metaux ore ores ingot lingot forge ", "minerai minerais metal metaux ore ores ingot lingot forge ", "minerai minerais metal metaux ore ores ingot lingot forge ", "mineral mineraux pierre stone charbon charbonnage combustible coal charcoal fuel barbecue", "mineral mineraux pierre stone charbon sac charbonnage combustible coal charcoal fuel barbecue viking weber bag", "mineral mineraux pierre stone ", "mineral mineraux pierre stone ", "mineral mineraux pierre stone ", "peau peaux pelage fourrure cuir hide pelt fur leather assortiment assortiment mixed assorted", "peau peaux pelage fourrure cuir hide pelt fur leather ", "peau peaux pelage fourrure cuir hide pelt fur leather ", "peau peaux pelage fourrure cuir hide pelt fur leather ", "peau peaux pelage fourrure cuir hide pelt fur leather ", "peau peaux pelage fourrure cuir hide pelt fur leather ", "bois wood log timber buche bouleau birch chene oak finewood", "bois wood log timber buche pin pine corewood", "bois wood log timber buche ancient bark ecorce marais swamp", "bois wood log timber buche yggdrasil yggdrasilwood", "artisanat crafting composant components ", "artisanat crafting composant components ", "artisanat crafting composant components ", "artisanat crafting composant components fibre fibers textile fibres plante plant", "artisanat crafting composant components fibre fibers textile fibres bobine spool linen thread", "artisanat crafting composant components ", "magie magique mystique magic magical eitr resource ressource noyau core feu fire surtling surtlingcore", "magie magique mystique magic magical eitr resource ressource noyau core noir black blackcore", "magie magique mystique magic magical eitr resource ressource raffine refined eitr magie", "magie magique mystique magic magical eitr resource ressource seve arbre tree sap", "magie magique mystique magic magical eitr resource ressource tissu mou chair cerveau flesh brain soft tissue", "graines semences agriculture seed seeds farming jardin ", "graines semences agriculture seed seeds farming jardin ", "graines semences agriculture seed seeds farming jardin ", "graines semences agriculture seed seeds farming jardin ", "graines semences agriculture seed seeds farming jardin ", "graines semences agriculture seed seeds farming jardin tas vrac pile assorted mixed", "graines semences agriculture seed seeds farming jardin sac sachet bag sack pouch", "magie magique sort sorcier magic spell wizard sorcery livre book spellbook enchantement enchantment", "magie magique sort sorcier magic spell wizard sorcery pierre stone rune inscription runestone", "magie magique sort sorcier magic spell wizard sorcery baton baguette sceptre staff wand scepter", "cuisine repas plat food meal cooked cuisine ", "cuisine repas plat food meal cooked cuisine ", "viande crue cru raw uncooked meat ", "artisanat crafting composant components ", "armes weapons epee sword hache axe combat ", "outils tools pioche marteau hache pickaxe hammer axe ", "armure armor casque helmet cuirasse protection ", "totem statue moai paques matiere metal minerais ", "monnaie pieces or piastres bourse bijoux pierres precieuses tresor money coins gold purse pouch jewelry gems treasure valuables ", "fleche fleches arrow arrows munitions ammunition стрелы 箭 ", "fleche fleches arrow arrows munitions ammunition стрелы 箭 ", "fleche fleches arrow arrows munitions ammunition стрелы 箭 metal metaux metallic", "fleche fleches arrow arrows munitions ammunition стрелы 箭 metal metaux metallic", "fleche fleches arrow arrows munitions ammunition стрелы 箭 metal metaux metallic", "fleche fleches arrow arrows munitions ammunition стрелы 箭 feu incendiaire fire burning", "fleche fleches arrow arrows munitions ammunition стрелы 箭 poison toxique", "fleche fleches arrow arrows munitions ammunition стрелы 箭 glace gel frost ice", "fleche fleches arrow arrows munitions ammunition стрелы 箭 ", "fleche fleches arrow arrows munitions ammunition стрелы 箭 aiguille dard moustique morstic deathsquito mosquito needle", "fleche fleches arrow arrows munitions ammunition стрелы 箭 chitine chitin shell seeker", "fleche fleches arrow arrows munitions ammunition стрелы 箭 cendre ashlands charred", "fleche fleches arrow arrows munitions ammunition стрелы 箭 carquois assortiment toutes mixed quiver all колчан 箭袋" };

        /// <summary>
        /// Rows needed to hold every Emoji entry, rounded up. Each mode uses a block of this many
        /// rows, sized by Emoji even for pictograms. With 120 entries and 16 columns: (120 + 15) /
        /// 16 = 8 rows.
        /// </summary>
        private static int RowsPerMode => (Emoji.Length + Columns - 1) / Columns;

        /// <summary>
        /// Returns null when the icon is not in the mode's list or the atlas cannot be loaded.
        /// Otherwise it returns a cached texture that Dispose later destroys, so callers should not
        /// hold it past Dispose.
        /// </summary>
        internal static Texture2D Get(string icon, IconMode mode)
        {
            // Pictogram mode looks the string up in Pictograms and every other mode in Emoji, so
            // the same string can map to different cells per mode.
            int index = Array.IndexOf(mode == IconMode.Pictogram ? Pictograms : Emoji, icon);
            if (index < 0 || !EnsureLoaded()) return null;
            // Block order in the atlas: 0 for pictograms, 1 for original emoji, 2 for any other
            // mode.
            int block = mode == IconMode.EmojiOriginal ? 1 : mode == IconMode.Pictogram ? 0 : 2;
            // Cache key unique across modes. With 120 entries, block 2 index 5 gives id 2 * 120 +
            // 5 = 245.
            int id = block * Emoji.Length + index;
            // The null check uses Unity's overloaded equality, so a cached texture destroyed
            // elsewhere is rebuilt rather than returned.
            if (Icons.TryGetValue(id, out Texture2D texture) && texture != null) return texture;

            texture = new Texture2D(CellSize, CellSize, TextureFormat.RGBA32, false);
            texture.name = "ContainerCustomizer_Icon_" + id +
                           (mode != IconMode.Pictogram && index >= 53 ? "_Detail" : "");
            // HideAndDontSave keeps the texture out of the scene and out of automatic unloading,
            // which is why Dispose destroys each one explicitly.
            texture.hideFlags = HideFlags.HideAndDontSave;
            texture.filterMode = FilterMode.Bilinear;
            int x = (index % Columns) * CellSize;
            // Unity pixel rows count from the bottom, so block 0 sits in the top third. With
            // RowsPerMode 8, block 2 index 5 gives x = 5 * 128 = 640 and y = (23 - 16 - 0) * 128 =
            // 896, the top row of the bottom block; block 0 index 0 gives y = 23 * 128 = 2944, the
            // atlas's top row.
            int y = (3 * RowsPerMode - 1 - block * RowsPerMode - index / Columns) * CellSize;
            // Reads the cell straight from the atlas's CPU-side pixels.
            texture.SetPixels(_atlas.GetPixels(x, y, CellSize, CellSize));
            // Uploads the cell without mipmaps and leaves the texture readable.
            texture.Apply(false, false);
            Icons[id] = texture;
            return texture;
        }

        /// <summary>
        /// Loads the atlas at most once per Dispose cycle. It returns true when the atlas is ready
        /// and false after any failure, which is logged once and then remembered in _failed.
        /// </summary>
        private static bool EnsureLoaded()
        {
            if (_atlas != null) return true;
            if (_failed) return false;
            try
            {
                using (Stream stream = Assembly.GetExecutingAssembly()
                    .GetManifestResourceStream("ContainerCustomizer.icons.rgba"))
                {
                    if (stream == null) throw new FileNotFoundException("Embedded icons.rgba was not found");
                    using (MemoryStream ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        byte[] rgba = ms.ToArray();
                        // Expects exactly width * height * 4 bytes of raw RGBA32 with no header:
                        // 2048 * 3072 * 4 = 25,165,824 bytes for 120 entries, since RowsPerMode is
                        // 8.
                        if (rgba.Length != Columns * CellSize * 3 * RowsPerMode * CellSize * 4)
                            throw new InvalidDataException("Embedded icon atlas has an invalid size");
                        // The 3 * RowsPerMode rows must match the block arithmetic in Get;
                        // LoadRawTextureData takes the bytes as-is, so they must already be in the
                        // texture's row order, starting with the bottom row.
                        _atlas = new Texture2D(Columns * CellSize, 3 * RowsPerMode * CellSize, TextureFormat.RGBA32, false);
                        _atlas.hideFlags = HideFlags.HideAndDontSave;
                        _atlas.LoadRawTextureData(rgba);
                        // Keeps the atlas readable so Get can copy cells from it later; no mipmaps
                        // are built.
                        _atlas.Apply(false, false);
                    }
                }
                _atlas.name = "ContainerCustomizer_Atlas";
                _atlas.filterMode = FilterMode.Bilinear;
                return true;
            }
            catch (Exception ex)
            {
                // Set before cleanup so no later Get retries the resource until Dispose.
                _failed = true;
                // Destroys an atlas that was created but failed to take its data, so no hidden
                // texture is left behind.
                if (_atlas != null) UnityEngine.Object.Destroy(_atlas);
                _atlas = null;
                Plugin.Warn("Icon atlas unavailable: " + ex);
                return false;
            }
        }

        /// <summary>
        /// Releases every cached icon and the atlas and resets the failure latch; a Get after this
        /// loads everything again from the resource.
        /// </summary>
        internal static void Dispose()
        {
            foreach (Texture2D texture in Icons.Values)
                if (texture != null) UnityEngine.Object.Destroy(texture);
            Icons.Clear();
            if (_atlas != null) UnityEngine.Object.Destroy(_atlas);
            _atlas = null;
            _failed = false;
        }
    }
}
