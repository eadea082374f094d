/*
 * Holds a fixed table of built-in decks, built once by the private constructor when the static
 * instance is first touched. Each row is added under its deck id to a dictionary for GetRow
 * lookups and to a list that keeps the order rows were added. Once every row is in, that list
 * becomes rowNames. Row contents go through the constructor's arguments, with optional string
 * fields set afterwards by object initializers.
 */
using System.Collections.Generic;

namespace Google2u
{
    /// <summary>
    /// One deck of the built-in sheet. Icon, music, stinger and bundle are left empty unless set, so
    /// those decks use the default icon, music and stinger.
    /// </summary>
    public class SetDataRow
    {
        public string _AnalyticsId;
        public string _DisplayName;
        public string _Description;
        public string _DeckType;
        public float _MusicVolume;
        public int _RoundTime;
        public string _StoreId;
        /// <summary>
        /// These five fields start as empty strings, not null, and the constructor never sets them,
        /// so a row only gets one through an object initializer, as the Video Games row does with
        /// its music and stinger.
        /// </summary>
        public string _StreakSet = string.Empty;
        public string _DeckIcon = string.Empty;
        /// <summary>
        /// Never passed to the constructor and set by no row here, so it stays false for all of
        /// them.
        /// </summary>
        public bool _IsLeet;
        public string _MusicOverride = string.Empty;
        public string _StingerOverride = string.Empty;
        public string _AssetBundleUrl = string.Empty;
        public List<string> _Words;

        /// <summary>
        /// The store id comes before music volume and round time; for example the Eighties row
        /// passes "deck_eighties", 1f, 90, giving store id deck_eighties, volume 1 and round time
        /// 90, and every argument after that is a word.
        /// </summary>
        public SetDataRow(string p_analyticsId, string p_displayName, string p_description, string p_deckType,
                          string p_storeId, float p_musicVolume, int p_roundTime, params string[] p_words)
        {
            _AnalyticsId = p_analyticsId;
            _DisplayName = p_displayName;
            _Description = p_description;
            _DeckType = p_deckType;
            _StoreId = p_storeId;
            _MusicVolume = p_musicVolume;
            _RoundTime = p_roundTime;
            // Copies the params array into a new list owned by the row; a row given no words gets
            // an empty list, not null.
            _Words = new List<string>(p_words);
        }
    }

    /// <summary>
    /// The decks shipped with the game, seeded into the database on first start. rowNames holds
    /// the deck ids in sheet order.
    /// </summary>
    public sealed class SetData
    {
        /// <summary>
        /// The static initializer runs the private constructor exactly once, and with the class
        /// sealed, Instance is the only object.
        /// </summary>
        private static SetData s_instance = new SetData();

        public static SetData Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// A separate array copied from m_ids, so changing it does not change what GetRow finds.
        /// </summary>
        public string[] rowNames;

        private Dictionary<string, SetDataRow> m_rows = new Dictionary<string, SetDataRow>();
        /// <summary>
        /// Kept beside the dictionary because Dictionary enumeration order is not guaranteed; this
        /// list preserves sheet order.
        /// </summary>
        private List<string> m_ids = new List<string>();

        private SetData()
        {
            Add("category_charades", new SetDataRow("Charades", "Classic Charades", "Act it out without a single word.", "Free", "", 1f, 60,
                "Brushing your teeth", "Riding a bike", "Fishing", "Juggling", "Walking the dog", "Baking a cake"));
            Add("category_movies", new SetDataRow("Movies", "Movies", "Big screen favourites, no spoilers.", "Free", "", 1f, 60,
                "Casablanca", "Jaws", "Titanic", "Rocky", "Psycho", "King Kong"));
            Add("category_videogames", new SetDataRow("VideoGames", "Video Games", "Press start to play.", "Free", "", 0.8f, 60,
                "Boss fight", "Extra life", "High score", "Joystick", "Power-up", "Save point")
            {
                _MusicOverride = "Music_VideoGames",
                _StingerOverride = "Stinger_VideoGames",
            });
            Add("category_superheroes", new SetDataRow("Superheroes", "Superheroes", "Capes, masks and secret lairs.", "Free", "", 1f, 60,
                "Flying", "Invisibility", "Super strength", "Secret identity", "Sidekick", "Laser vision"));
            Add("category_cdstest", new SetDataRow("CDSTest", "Test Deck", "A small deck for checking downloads.", "Free", "", 1f, 60,
                "Alpha", "Bravo", "Charlie", "Delta", "Echo"));
            Add("category_famous", new SetDataRow("Famous", "Famous Faces", "People everyone has heard of.", "Loot", "", 1f, 60,
                "Cleopatra", "Albert Einstein", "Mozart", "Napoleon", "Shakespeare", "Leonardo da Vinci"));
            Add("category_garvalin", new SetDataRow("Garvalin", "Garvalin's Bestiary", "Creatures from the old tales.", "Loot", "", 0.9f, 60,
                "Dragon", "Unicorn", "Goblin", "Troll", "Phoenix", "Mermaid"));
            Add("category_aroundtheworld", new SetDataRow("AroundTheWorld", "Around the World", "Landmarks from every corner of the map.", "Loot", "", 1f, 60,
                "Eiffel Tower", "Great Wall", "Pyramids", "Big Ben", "Niagara Falls", "Machu Picchu"));
            Add("category_toys", new SetDataRow("Toys", "Toy Box", "Everything from the bottom of the toy box.", "Loot", "", 1f, 60,
                "Yo-yo", "Teddy bear", "Kite", "Rubber duck", "Jack-in-the-box", "Building blocks"));
            Add("category_animals", new SetDataRow("Animals", "Animal Kingdom", "Wild and not so wild.", "Loot", "", 1f, 60,
                "Penguin", "Kangaroo", "Elephant", "Giraffe", "Octopus", "Sloth"));
            // The only row here with a store id and a round time other than 60.
            Add("category_eighties", new SetDataRow("Eighties", "Totally 80s", "Rewind the tape to the eighties.", "IAP", "deck_eighties", 1f, 90,
                "Mixtape", "Leg warmers", "Arcade", "Boombox", "Roller disco", "Neon"));
            Add("category_monsters", new SetDataRow("Monsters", "Monster Mash", "Found by the camera in augmented reality.", "AR", "", 1f, 60,
                "Zombie", "Vampire", "Werewolf", "Mummy", "Ghost", "Swamp monster"));
            Add("MysteryDeckDummy", new SetDataRow("MysteryDeck", "Mystery Deck", "Share a photo to unlock a surprise deck!", "Viral", "", 1f, 60,
                "Mystery", "Secret", "Surprise", "Puzzle", "Riddle"));

            // Must come after every Add, or rowNames would miss the rows added later.
            rowNames = m_ids.ToArray();
        }

        private void Add(string p_deckId, SetDataRow p_row)
        {
            // Ids must be unique: Dictionary.Add throws on a repeat before the id reaches m_ids,
            // and since this runs from the static initializer the type would then fail to
            // initialize.
            m_rows.Add(p_deckId, p_row);
            m_ids.Add(p_deckId);
        }

        /// <summary>
        /// Null for an id the sheet lacks.
        /// </summary>
        public SetDataRow GetRow(string p_deckId)
        {
            SetDataRow row;
            // An unknown id gives null rather than throwing, though a null id still throws as any
            // Dictionary lookup does.
            return m_rows.TryGetValue(p_deckId, out row) ? row : null;
        }
    }
}
