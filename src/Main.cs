using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using VBXSE;

namespace LD31 {
    /// <summary>
    /// Contains the entire game code.
    /// I didn't really have time to factorize everything :(
    /// </summary>
    public static class Main {
        #region Constants
        // How long a year lasts
        private const int TURNS_OF_SUMMER = 400; // 400
        private const int TURNS_OF_WINTER = 400; // 400
        // How much hunger can the player have (can't restore hunger over that amount)
        private const float GAMEPLAY_MAX_HUNGER = 100f;
        // World is 34x22
        private const int WORLD_SIZE_X = 34;
        private const int WORLD_SIZE_Y = 22;
        // Positions for stuff drawn on screen
        private const int DRAW_HUNGER_X = 1164;
        private const int DRAW_HUNGER_Y = 467;
        private const int DRAW_ICON_HOLDING_X = 1168;
        private const int DRAW_ICON_HOLDING_Y = 97;
        private const int DRAW_ICON_UNDER_X = 1168;
        private const int DRAW_ICON_UNDER_Y = 287;
        private const int DRAW_SIDEBAR_X = 1088;
        private const int DRAW_SIDEBAR_Y = 0;
        private const int DRAW_TILE_SIZE_X = 32;
        private const int DRAW_TILE_SIZE_Y = 32;
        private const int DRAW_TEXT_FINALTURNS_X = 640;
        private const int DRAW_TEXT_FINALTURNS_Y = 400;
        private const int DRAW_TEXT_HOLDING_X = 1184;
        private const int DRAW_TEXT_HOLDING_Y = 139;
        private const int DRAW_TEXT_SEASON_X = 1184;
        private const int DRAW_TEXT_SEASON_Y = 400;
        private const int DRAW_TEXT_TURN_X = 1184;
        private const int DRAW_TEXT_TURN_Y = 16;
        private const int DRAW_TEXT_UNDER_X = 1184;
        private const int DRAW_TEXT_UNDER_Y = 329;
        private const int DRAW_WORLD_OFFSET_X = 0;
        private const int DRAW_WORLD_OFFSET_Y = 8;
        #endregion
        #region Game state
        // Different type of game states
        private enum GameState { Playing, AskingForDirection, Quitting, Dead }

        // Different ways of initializing scripts (from file)
        private enum ScriptLoadMode { None, Object, Tile, Creature, Properties, UseScript, CombinationScript, UpdateScript, NamedScript, Spawn };

        // The two seasons
        private enum Season { Summer, Winter }

        // Random number generator
        public static Random random = new Random();

        // Game object
        public static Game1 game1 = null;

        // Player creature
        private static Creature player = null;
        // Player's held item
        private static Object heldItem = null;

        // List of existing creatures
        private static List<Creature> creatures = new List<Creature>();

        // How hungry the player is (increase the hunger bar by eating food or by hunting)
        private static float hunger = GAMEPLAY_MAX_HUNGER; // Start with a full bar
        // How much hunger the player is entitled to lose per turn (usually 0)
        private static float hungerReductionPerTurn = 0f; // hunger sap shrines decrease the hunger bar automatically
        // How many turns have passed
        private static int turn = 1;

        // The world can be in 2 states, Summer (safe) or Winter (defend against the constant blizzard
        private static Season currentSeason = Season.Winter;
        // That is, it (ninja'ly) switches every definite number of turns
        private static int seasonTurnsLeft = TURNS_OF_WINTER;
        private static int year = 0;
        // Winter grows colder and colder faster and faster every year
        private static float hungerAccelerationPerYear = 0.5f;

        // World's tilemap
        private static Tile[,] tiles = new Tile[WORLD_SIZE_X, WORLD_SIZE_Y];
        // World's objectmap (objects are picked up)
        private static Object[,] objects = new Object[WORLD_SIZE_X, WORLD_SIZE_Y];

        // Background colors (change when the season changes)
        private static Color color_summer = new Color(0, 0, 0);
        private static Color color_winter = new Color(180, 180, 180);

        // Keyboard states of the previous and the current frame
        private static KeyboardState keyBoardStateOld = Keyboard.GetState();
        private static KeyboardState keyBoardStateNew = Keyboard.GetState();

        // Current game state
        private static GameState gameState = GameState.Playing;

        // Texts shown on screen
        private static GText gText_finalturns = null;
        private static GText gText_holding = null;
        private static GText gText_seasonAndYear = null;
        private static GText gText_turn = null;
        private static GText gText_under = null;

        // Icons, overlays and UI sprites
        private static Sprite icon_directions = null;
        private static Sprite icon_holding = null;
        private static Sprite icon_under = null;
        private static Sprite overlay_gameover = null;
        private static Sprite overlay_pickup = null;
        private static Sprite overlay_quit = null;
        private static Sprite overlay_use = null;
        private static Sprite ui_hunger = null;

        private static Dictionary<string, SoundEffect> sounds; 
        #endregion
        #region Init
        /// <summary>
        /// Initializes the game.
        /// </summary>
        /// <param name="game1">The main Game1 object.</param>
        public static void Initialize(Game1 game1) {
            // Set the main game object
            Main.game1 = game1;

            // Set the window title
            game1.Window.Title = "Quiet Life";
            
            // Load the game scripts
            LoadScripts();

            // Initialize graphics
            InitializeGraphics();

            // Needs game1 set above, because the sound folder is found from its content root.
            InitializeAudio();

            // Generate the world
            GenerateWorld();

            // Find a spot for the player
            player = new Creature();
            player.sprite = CreateAnimatedSprite(new string[] { "player1", "player2" }, "player_dead");
            bool found = false;
            // Retries random cells until one holds no creature and no solid tile or object. If no
            // such cell exists, this never ends.
            while (!found) {
                player.x = random.Next(WORLD_SIZE_X);
                player.y = random.Next(WORLD_SIZE_Y);
                if (!CheckAllSolid(player.x, player.y, player)) found = true;
            }
            player.FixPosition();
            // Correctly set the background color
            ToggleSeason();
            // Finish setting up the UI (buttons)
            UpdateUI();
        }
        #endregion
        #region Update
        /// <summary>
        /// Updates the game on a frame to frame basis and handles input.
        /// </summary>
        /// <param name="seconds">Time elapsed in seconds</param>
        public static void Update(float seconds) {
            // If the game can go on
            keyBoardStateOld = keyBoardStateNew;
            keyBoardStateNew = Keyboard.GetState();

            // Was a turn taken?
            bool turnTaken = false;

            if (gameState == GameState.Playing) {
                // Move to a certain direction
                int relativeX = 0;
                int relativeY = 0;
                if (KeyPressed(Keys.Home) || KeyPressed(Keys.NumPad7) || KeyPressed(Keys.D7)) {
                    relativeX = -1; relativeY = -1;
                } else if (KeyPressed(Keys.PageUp) || KeyPressed(Keys.NumPad9) || KeyPressed(Keys.D9)) {
                    relativeX = 1; relativeY = -1;
                } else if (KeyPressed(Keys.NumPad3) || KeyPressed(Keys.D3) || KeyPressed(Keys.PageDown)) {
                    relativeX = 1; relativeY = 1;
                } else if (KeyPressed(Keys.End) || KeyPressed(Keys.NumPad1) || KeyPressed(Keys.D1)) {
                    relativeX = -1; relativeY = 1;
                } else if (KeyPressed(Keys.Left) || KeyPressed(Keys.NumPad4) || KeyPressed(Keys.D4) || KeyPressed(Keys.A)) {
                    relativeX = -1;
                } else if (KeyPressed(Keys.Right) || KeyPressed(Keys.NumPad6) || KeyPressed(Keys.D6) || KeyPressed(Keys.D)) {
                    relativeX = 1;
                } else if (KeyPressed(Keys.Up) || KeyPressed(Keys.NumPad8) || KeyPressed(Keys.D8) || KeyPressed(Keys.W)) {
                    relativeY = -1;
                } else if (KeyPressed(Keys.Down) || KeyPressed(Keys.NumPad2) || KeyPressed(Keys.NumPad5) || KeyPressed(Keys.D2) || KeyPressed(Keys.D5) || KeyPressed(Keys.S)) {
                    relativeY = 1;
                }
                if (relativeX != 0 || relativeY != 0) {
                    if (MoveCreatureRelative(player, relativeX, relativeY)) turnTaken = true;
                }

                // Only one action can take a turn per frame. Priority is move, then drop or pick
                // up, then use.
                if (!turnTaken) {
                    // Pick up an item of drop
                    if (KeyPressed(Keys.X) || KeyPressed(Keys.Space)) {
                        if (heldItem != null) {
                            // Dropping comes first. If the cell is occupied and the drop fails,
                            // pick-up runs instead, which swaps the held item with the one on the
                            // ground.
                            if (DropItem()) turnTaken = true;
                        }
                        if (!turnTaken) {
                            if (PickUpItem()) turnTaken = true;
                        }
                    }
                }
                if (!turnTaken) {
                    // Use
                    if (KeyPressed(Keys.Z) || (KeyPressed(Keys.Enter) && !keyBoardStateNew.IsKeyDown(Keys.LeftAlt) && !keyBoardStateNew.IsKeyDown(Keys.RightAlt))) {
                        if (Use()) turnTaken = true;
                    }
                }
                // Press Escape to leave
                if (KeyPressed(Keys.Escape)) {                    
                    ToggleQuitScreen(true);
                    gameState = GameState.Quitting;
                }
            } else if (gameState == GameState.AskingForDirection) {
                // Read the direction the player presses
                int relativeX = 0;
                int relativeY = 0;
                if (KeyPressed(Keys.Home) || KeyPressed(Keys.NumPad7) || KeyPressed(Keys.D7)) {
                    relativeX = -1; relativeY = -1;
                } else if (KeyPressed(Keys.PageUp) || KeyPressed(Keys.NumPad9) || KeyPressed(Keys.D9)) {
                    relativeX = 1; relativeY = -1;
                } else if (KeyPressed(Keys.NumPad3) || KeyPressed(Keys.D3) || KeyPressed(Keys.PageDown)) {
                    relativeX = 1; relativeY = 1;
                } else if (KeyPressed(Keys.End) || KeyPressed(Keys.NumPad1) || KeyPressed(Keys.D1)) {
                    relativeX = -1; relativeY = 1;
                } else if (KeyPressed(Keys.Left) || KeyPressed(Keys.NumPad4) || KeyPressed(Keys.D4) || KeyPressed(Keys.A)) {
                    relativeX = -1;
                } else if (KeyPressed(Keys.Right) || KeyPressed(Keys.NumPad6) || KeyPressed(Keys.D6) || KeyPressed(Keys.D)) {
                    relativeX = 1;
                } else if (KeyPressed(Keys.Up) || KeyPressed(Keys.NumPad8) || KeyPressed(Keys.D8) || KeyPressed(Keys.W)) {
                    relativeY = -1;
                } else if (KeyPressed(Keys.Down) || KeyPressed(Keys.NumPad2) || KeyPressed(Keys.NumPad5) || KeyPressed(Keys.D2) || KeyPressed(Keys.D5) || KeyPressed(Keys.S)) {
                    relativeY = 1;
                }
                // Direction selected?
                if (relativeX != 0 || relativeY != 0) {
                    // Return to the gameplay state
                    gameState = GameState.Playing;
                    // Hide the directory icon
                    ToggleDirections(false);
                    // Use the item on the selected direction
                    if (UseDirection(player.x + relativeX, player.y + relativeY)) turnTaken = true;
                }
            } else if (gameState == GameState.Quitting || gameState == GameState.Dead) {
                // In the quit screen, not asking for directions
                // Confirm
                if (KeyPressed(Keys.Y)) game1.Exit();
                // Deny (quit the quit window)
                else if (KeyPressed(Keys.N) && gameState == GameState.Quitting) {
                    gameState = GameState.Playing;
                    ToggleQuitScreen(false);                    
                }
            }
            // Always listen for fullscreen toggle
            // Also toggled with Alt+Enter
            if (KeyPressed(Keys.F) || (KeyPressed(Keys.Enter) && (keyBoardStateNew.IsKeyDown(Keys.LeftAlt) || keyBoardStateNew.IsKeyDown(Keys.RightAlt)))) {
                SpriteEngine.ToggleFullscreen();
            }
            // If a turn was taken, call the HandleTurn function
            if (turnTaken) {
                HandleTurn();
            }
        }
        /// <summary>
        /// Did the player press the key?
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        private static bool KeyPressed(Keys key) {
            // Fires on the frame the key is released, not when it goes down, so holding a key
            // takes exactly one action and there is no auto-repeat.
            if (keyBoardStateOld.IsKeyDown(key) && keyBoardStateNew.IsKeyUp(key)) return true;
            return false;
        }
        /// <summary>
        /// Moves a specific creature (using a relative position). Checks for collision beforehand. (Calls the MoveCreature function after).
        /// </summary>
        /// <param name="creature">The moved creature.</param>
        /// <param name="relativeX">The relative x pos.</param>
        /// <param name="relativeY">The relative y pos.</param>
        /// <returns>Did the creature move?</returns>
        private static bool MoveCreatureRelative(Creature creature, int relativeX, int relativeY) {
            int newx = creature.x + relativeX;
            int newy = creature.y + relativeY;
            return MoveCreature(creature, newx, newy);
        }
        /// <summary>
        /// Moves the creature. Checks for collisions beforehand.
        /// </summary>
        /// <param name="creature">The creature that is moved.</param>
        /// <param name="targetX">The x position to move it to.</param>
        /// <param name="targetY">The y position to move it to.</param>
        /// <returns></returns>
        private static bool MoveCreature(Creature creature, int targetX, int targetY) {
            // A creature can never leave the world
            if (targetX < 0 || targetX >= WORLD_SIZE_X || targetY < 0 || targetY >= WORLD_SIZE_Y) {
                return false;
            }
            // Creatures able to fly über alles (tile and objects solid in flight)
            if (!creature.HasProperty("flying")) { // Check for creature and tile/object collision
                if (CheckAllSolid(targetX, targetY, creature)) return false;
            } else { // Only check for tile/object collision
                if (CheckTileAndObjectSolid(targetX, targetY, creature)) return false;
            }
            creature.x = targetX;
            creature.y = targetY;
            creature.FixPosition();
            return true;
        }
        /// <summary>
        /// Checks if either a creature or a solid object/tile is present. (Calls CheckCreatureSolid and CheckTileAndObjectSolid)
        /// </summary>
        /// <param name="x">The x position to check.</param>
        /// <param name="y">The y position to check.</param>
        /// <param name="exception">The exception (in case the player asks whether something collides with itself, exclude self). Null is fine.</param>
        /// <returns>Did something solid happen to exist on the coords?</returns>
        private static bool CheckAllSolid(int x, int y, TileObjectOrCreature exception) {
            if (CheckCreatureSolid(x, y, exception)) return true;
            if (CheckTileAndObjectSolid(x, y, exception)) return true;
            return false;
        }
        /// <summary>
        /// Checks if a creature is present.
        /// </summary>
        /// <param name="x">The x position to check.</param>
        /// <param name="y">The y position to check.</param>
        /// <param name="exception">The exception (in case the player asks whether something collides with itself, exclude self). Null is fine.</param>
        /// <returns>Did a creature happen to exist on the coords?</returns>
        private static bool CheckCreatureSolid(int x, int y, TileObjectOrCreature exception) {
            // Check creatures with different xy
            for (int i = 0; i < creatures.Count; i++) {
                Creature creature = creatures[i];
                // Identity is by reference, because several creatures can share a cell. The
                // excluded one is skipped even when its coordinates match.
                if (creature != exception) { // Use the reference of creature to find out if they're the same creature instead of xy (many creatures can exist in the same xy coord)
                    if (creature.x == x && creature.y == y) return true;
                }
            }
            // Check the player
            if (player != null) {
                if (x == player.x && y == player.y) {
                    if (player != exception) {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Checks if a solid object or tile is present.
        /// </summary>
        /// <param name="x">The x position to check.</param>
        /// <param name="y">The y position to check.</param>
        /// <param name="exception">The exception (you might want to ignore the collision with an object the creature is holding).</param>>
        /// <returns>Did something solid happen to exist on the coords?</returns>
        private static bool CheckTileAndObjectSolid(int x, int y, TileObjectOrCreature exception) {
            Object focusedObject = objects[x, y];
            if (focusedObject != null) {
                if (focusedObject.HasProperty("solid")) return true;
            }
            Tile focusedTile = tiles[x, y];
            // Every cell needs a tile, because a null tile here throws.
            if (focusedTile.HasProperty("solid")) return true;
            return false;
        }
        /// <summary>
        /// Picks up an item (can be disabled with the "cantpickup" property).
        /// </summary>
        /// <param name="fake">Don't do anything, just find out if an item is there to pick up.</param>
        /// <returns></returns>
        private static bool PickUpItem(bool fake = false) {
            Object oldHeldItem = null;
            if (heldItem != null) {
                oldHeldItem = heldItem;
            }
            Object focusedObject = objects[player.x, player.y];
            // Nothing on the ground means nothing to pick up. The held item is kept as it is.
            if (focusedObject == null) return false;
            if (focusedObject.HasProperty("cantpickup")) return false;
            if (!fake) {
                PlaySound("pickup");
                heldItem = focusedObject;
                // Held items have no world sprite. DropItem makes a new one when the item goes
                // back to the ground.
                SpriteEngine.EraseGObject(focusedObject.sprite);
                // The cell must be cleared before spawning the old held item, because SpawnObject
                // refuses an occupied cell.
                objects[player.x, player.y] = null;
                if (oldHeldItem != null) {
                    // A swapped-out item comes back as a fresh object built from its name. Its
                    // script variables are not carried over.
                    SpawnObject(oldHeldItem.name, player.x, player.y);
                }
            }
            return true;
        }
        /// <summary>
        /// Drops an item, if possible (Can't drop on the same position as the player because that wouldn't make sense).
        /// </summary>
        /// <returns></returns>
        private static bool DropItem() {
            int x = player.x;
            int y = player.y;
            if (heldItem == null) return false;
            // A drop onto an occupied cell fails, and the caller then tries a swap instead.
            if (objects[x, y] != null) return false;
            PlaySound("drop");
            objects[x, y] = heldItem;
            heldItem.sprite = CreateSprite(heldItem.spriteName);
            SetSpritePosition(heldItem.sprite, x, y);
            heldItem = null;
            return true;
        }
        /// <summary>
        /// Spawns an object on an XY coordinate.
        /// </summary>
        /// <param name="name">The name of the object (to access in the saved script files).</param>
        /// <param name="x">The xpos to spawn an object in.</param>
        /// <param name="y">The ypos to spawn an object in.</param>
        /// <returns></returns>
        private static bool SpawnObject(string name, int x, int y) {
            // Refuses to stack: at most one object per cell, and the spawn is simply skipped when
            // the cell is taken.
            if (objects[x, y] != null) return false;
            Object newObject = new Object(name, true);
            objects[x, y] = newObject;
            SetSpritePosition(newObject.sprite, x, y);
            return true;
        }
        /// <summary>
        /// Destroys an object on an XY coordinate.
        /// </summary>
        /// <param name="x">The x pos to destroys an object in.</param>
        /// <param name="y">The x pos to destroys an object in.</param>
        /// <returns></returns>
        private static bool DestroyObject(int x, int y) {
            if (objects[x, y] == null) return false;
            SpriteEngine.EraseGObject(objects[x, y].sprite);
            objects[x, y] = null;
            return true;
        }
        /// <summary>
        /// Changes the currently held item for a new item.
        /// </summary>
        /// <param name="name">The name of the new item.</param>
        /// <returns></returns>
        private static bool CreateHeldItem(string name) {
            // Only fills an empty hand. When something is already held, the new item is not
            // created and nothing else happens.
            if (heldItem != null) return false;
            heldItem = new Object(name, false);
            return true;
        }
        /// <summary>
        /// Destroys the currently held item.
        /// </summary>
        /// <returns></returns>
        private static bool DestroyHeldItem() {
            heldItem = null;
            return true;
        }
        /// <summary>
        /// Changes an existing tile or creates a brand new tile, always spawns a sprite.
        /// </summary>
        /// <param name="x">The x pos to spawn a tile in.</param>
        /// <param name="y">The y pos to spawn a tile in.</param>
        /// <param name="tileName">The name of the tile (to access in the saved script files).</param>
        private static void CreateTile(int x, int y, string tileName) {
            Tile newTile = new Tile(tileName);
            SetSpritePosition(newTile.sprite, x, y);
            newTile.sprite.depth = 10;
            ChangeTile(x, y, newTile);
        }
        /// <summary>
        /// Creates a new tile for the tilemap, erases the previous tile.
        /// </summary>
        /// <param name="x">The xpos</param>
        /// <param name="y">The ypos</param>
        /// <param name="newTile">The new tile (with a sprite).</param>
        private static void ChangeTile(int x, int y, Tile newTile) {
            // The old sprite is erased first, so a replaced tile is no longer drawn.
            if (tiles[x, y] != null) {
                SpriteEngine.EraseGObject(tiles[x, y].sprite);
            }
            tiles[x, y] = newTile;
        }
        /// <summary>
        /// Spawns a creature on an XY coordinate.
        /// </summary>
        /// <param name="creatureName">The name of the creature (to access in the saved script files).</param>
        /// <param name="x">The x pos.</param>
        /// <param name="y">the y pos.</param>
        private static void SpawnCreature(string creatureName, int x, int y) {
            Creature newCreature = new Creature(creatureName);
            newCreature.sprite = CreateAnimatedSprite(newCreature.spriteNames);
            newCreature.x = x; newCreature.y = y;
            newCreature.FixPosition();
            creatures.Add(newCreature);
        }
        /// <summary>
        /// Deletes an existing creature.
        /// </summary>
        /// <param name="creature">The creature to delete.</param>
        private static void DeleteCreature(Creature creature) {
            // The creature must leave both the list and the sprite engine, or it would still be
            // drawn or collide.
            creatures.Remove(creature);
            SpriteEngine.EraseGObject(creature.sprite);
        }
        /// <summary>
        /// Asks the player for a direction to use an item on.
        /// </summary>
        private static void AskForDirection() {
            gameState = GameState.AskingForDirection;
            ToggleDirections(true);
        }
        /// <summary>
        /// Restores the hunger bar by an amount (never over the maximum).
        /// </summary>
        /// <param name="amount">The amount to restore.</param>
        private static void RestoreHungerBar(int amount) {
            hunger += amount;
            // Eating at a full bar is wasted: 95 + 20 caps at 100.
            if (hunger > GAMEPLAY_MAX_HUNGER) hunger = GAMEPLAY_MAX_HUNGER;
        }
        /// <summary>
        /// Updates the game at a turn-to-turn basis.
        /// (Handles Hunger, Winter warning, and updates'.
        /// </summary>
        private static void HandleTurn() {
            // Increase the turtn count
            turn++;
            // Handle creatures' updateScripts
            for (int i = 0; i < creatures.Count; i++) {
                // The loop is indexed and reads Count each pass, because scripts can add or remove
                // creatures while it runs.
                Creature creature = creatures[i];
                if (creature.updateScript != null) {
                    HandleScript(creature.updateScript, creature, null, creature.x, creature.y);
                }
            }
            // Handle objects' updateScripts
            for (int y = 0; y < WORLD_SIZE_Y; y++) {
                for (int x = 0; x < WORLD_SIZE_X; x++) {
                    Object obj = objects[x, y];
                    if (obj != null) {
                        if (obj.updateScript != null) {
                            HandleScript(obj.updateScript, obj, null, x, y);
                        }
                    }
                }
            }
            // Handle heldItem's updateScript
            if (heldItem != null) {
                if (heldItem.updateScript != null) {
                    // The held item's script runs at the player's cell, so ground commands in it
                    // act under the player.
                    HandleScript(heldItem.updateScript, heldItem, null, player.x, player.y);
                }
            }

            // Hunger!
            hunger -= hungerReductionPerTurn;
            // Death only switches the state. The rest of this turn still runs, including the
            // season toggle and the UI update.
            if (hunger <= 0) Die();
            // Winter's coming...
            seasonTurnsLeft--;
            // The counter has to go below zero, not just reach it, so a season of 400 lasts 401
            // turns.
            if (seasonTurnsLeft < 0) {
                ToggleSeason();
            }
            UpdateUI();
        }
        private static void Die() {
            ToggleGameOver(true);
            gameState = GameState.Dead;
        }
        #endregion
        #region Game Logic
        /// <summary>
        /// Changes the season from summer to winter (or from winter to summer for that matter).
        /// </summary>
        private static void ToggleSeason() {
            if (currentSeason == Season.Summer) {
                currentSeason = Season.Winter;
                seasonTurnsLeft = TURNS_OF_WINTER;
                game1.backgroundColor = color_winter;
            } else if (currentSeason == Season.Winter) {
                currentSeason = Season.Summer;
                seasonTurnsLeft = TURNS_OF_SUMMER;
                game1.backgroundColor = color_summer;
                // The year only advances when summer begins, so one year is a summer followed by a
                // winter.
                year++;
                // The loss grows by 0.5 at the start of every summer, so in year n the bar drops
                // 0.5 × n per turn. At 100 max hunger in year 4 (2 per turn), a full bar lasts 50
                // turns without food.
                hungerReductionPerTurn += hungerAccelerationPerYear;
            }
        }
        #endregion
        #region Graphics
        /// <summary>
        /// Creates a sprite.
        /// </summary>
        /// <param name="spriteName">The name of the sprite (end with .png).</param>
        /// <returns></returns>
        public static Sprite CreateSprite(string spriteName) {
            return SpriteEngine.CreateSprite(spriteName);
        }
        /// <summary>
        /// Creates an AnimatedSprite.
        /// </summary>
        /// <param name="spriteNames">The names of the sprite (end without .png).</param>
        /// <returns></returns>
        public static Sprite CreateAnimatedSprite(string[] spriteNames, string deadSprite = null) {
            string[] sprites = new string[spriteNames.Length];
            // One extra slot is made for the dead frame, placed after the animation frames.
            if (deadSprite != null) sprites = new string[spriteNames.Length + 1];
            int i = 0;
            for (i = 0; i < spriteNames.Length; i++) {
                sprites[i] = spriteNames[i];
            }
            if (deadSprite != null) {
                sprites[i] = deadSprite;
            }
            Sprite sprite = SpriteEngine.CreateMultiSprite(sprites, -32, -32, 1f);
            // The idle animation uses the first sprite name and the frame count only. The dead
            // frame is kept out of it by taking Length from spriteNames.
            sprite.AddAnimation("idle", new Animation("idle", spriteNames[0], spriteNames.Length, 500f));
            sprite.ChangeAnimation("idle");
            // Some creatures (the player) have a cool dead image
            if (deadSprite != null) {
                sprite.AddAnimation("dead", new Animation("dead", deadSprite, 1, 1000f));
            }
            sprite.depth = -10;
            return sprite;
        }
        /// <summary>
        /// Sets the position of the sprite to an xy coordinate.
        /// </summary>
        /// <param name="sprite">The sprite.</param>
        /// <param name="x">The relative x position.</param>
        /// <param name="y">The relative y position.</param>
        public static void SetSpritePosition(Sprite sprite, int x, int y) {
            // The world grid is drawn 8 pixels down. For example, cell (3, 2) goes to (96, 72).
            sprite.SetPosition(x * DRAW_TILE_SIZE_X, y * DRAW_TILE_SIZE_Y + DRAW_WORLD_OFFSET_Y);
        }
        /// <summary>
        /// Initializes the graphic engine.
        /// </summary>
        private static void InitializeGraphics() {
            // Use a simple model - Load all graphics in the graphics folder and it's subfolder without modification
            DirectoryInfo d = new DirectoryInfo("Data/graphics/");
            FileInfo[] Files = d.GetFiles("*.png", SearchOption.AllDirectories);
            for (int i = 0; i < Files.Length; i++) {
                string location = Files[i].FullName;
                location = location.Replace("\\", "/");
                string name = location.Substring(location.LastIndexOf("/") + 1);
                // Strips ".png", so the texture key is the bare file name. Files with the same
                // name in different subfolders collide on the key.
                name = name.Substring(0, name.Length - 4);
                LoadTextureFromFile(location, name);
            }
            // Load sprites (only a few need actual sprite objects)
            Sprite sidebar = SpriteEngine.CreateSprite("sidebar", DRAW_SIDEBAR_X, DRAW_SIDEBAR_Y);
            sidebar.depth = -200;
            // Load the pickup overlay
            overlay_pickup = SpriteEngine.CreateSprite("canpickup", DRAW_SIDEBAR_X, DRAW_SIDEBAR_Y);
            overlay_pickup.depth = -201;
            overlay_pickup.enabled = false;
            // Load the use overlay
            overlay_use = SpriteEngine.CreateSprite("canuse", DRAW_SIDEBAR_X, DRAW_SIDEBAR_Y);
            overlay_use.depth = -201;
            overlay_use.enabled = false;
            // Load hunger (it's abridged from the sidebar for positioning)
            ui_hunger = SpriteEngine.CreateSprite("hungerbar", DRAW_HUNGER_X, DRAW_HUNGER_Y);
            ui_hunger.depth = -201;
            Sprite sidebar_overlay = SpriteEngine.CreateSprite("sidebar_overlay", DRAW_SIDEBAR_X, DRAW_SIDEBAR_Y);
            sidebar_overlay.depth = -240;
            // The nice game-over and quit screens
            overlay_quit = SpriteEngine.CreateSprite("quitscreen", 0, 0);
            overlay_quit.depth = -500;
            overlay_quit.enabled = false;
            overlay_gameover = SpriteEngine.CreateSprite("gameover", 0, 0);
            overlay_gameover.depth = -500;
            overlay_gameover.enabled = false;
            // And for the texts
            gText_finalturns = SpriteEngine.CreateGText("Final turns: 1", 0, 0);
            gText_holding = SpriteEngine.CreateGText("(nothing)", 0, 0);
            gText_seasonAndYear = SpriteEngine.CreateGText("Summer, Year 1", 0, 0);
            gText_turn = SpriteEngine.CreateGText("Turn: 1", 0, 0);
            gText_under = SpriteEngine.CreateGText("(nothing)", 0, 0);
            gText_finalturns.depth = -510;
            gText_holding.depth = -250;
            gText_seasonAndYear.depth = -250;
            gText_turn.depth = -250;
            gText_under.depth = -250;
            gText_finalturns.enabled = false;
            FixGTextPositions();
        }
        /// <summary>
        /// Updates the UI (Calls all the internal UI functions below)
        /// </summary>
        private static void UpdateUI() {
            UpdateIcons();
            UpdateTurn();
            FixGTextPositions();
            UpdateHighlights();
            UpdateHunger();
        }
        /// <summary>
        /// After text changes, it needs position correction (because of measuring the text's size).
        /// </summary>
        private static void FixGTextPositions() {
            // Sizes are divided by 2 (counting both left and right / up and down)
            gText_finalturns.SetY(DRAW_TEXT_FINALTURNS_Y);
            // Centres each text on its anchor. A 40-pixel-wide turn text anchored at 1184 starts
            // at 1164.
            gText_finalturns.SetX(DRAW_TEXT_FINALTURNS_X - SpriteEngine.spriteFont.MeasureString(gText_finalturns.text).X / 2);

            gText_holding.SetY(DRAW_TEXT_HOLDING_Y);
            gText_holding.SetX(DRAW_TEXT_HOLDING_X - SpriteEngine.spriteFont.MeasureString(gText_holding.text).X / 2);

            gText_seasonAndYear.SetY(DRAW_TEXT_SEASON_Y);
            gText_seasonAndYear.SetX(DRAW_TEXT_SEASON_X - SpriteEngine.spriteFont.MeasureString(gText_seasonAndYear.text).X / 2);

            gText_turn.SetY(DRAW_TEXT_TURN_Y);
            gText_turn.SetX(DRAW_TEXT_TURN_X - SpriteEngine.spriteFont.MeasureString(gText_turn.text).X / 2);

            gText_under.SetY(DRAW_TEXT_UNDER_Y);
            gText_under.SetX(DRAW_TEXT_UNDER_X - SpriteEngine.spriteFont.MeasureString(gText_under.text).X / 2);
        }
        /// <summary>
        /// Updates the icons.
        /// </summary>
        private static void UpdateIcons() { 
            // Erase old icons
            if (icon_holding != null) SpriteEngine.EraseGObject(icon_holding);
            // Icons are rebuilt on every UI update. The old ones must be erased first, or they
            // would pile up in the sprite engine.
            if (icon_under != null) SpriteEngine.EraseGObject(icon_under);
            // Create new icons
            if (heldItem != null) {
                icon_holding = CreateSprite(heldItem.spriteName);
                icon_holding.SetPosition(DRAW_ICON_HOLDING_X, DRAW_ICON_HOLDING_Y);
                gText_holding.text = heldItem.name;
            } else {
                icon_holding = SpriteEngine.CreateSprite("void", DRAW_ICON_HOLDING_X, DRAW_ICON_HOLDING_Y);
                gText_holding.text = "(nothing)";
            }
            icon_holding.depth = -210;
            // Give a nice icon for the name of the darn tile/object. Bwhaha. 76% of the amount of lines of code is not the game...
            string iconName = "void";
            Object objectUnder = objects[player.x, player.y];
            if (objectUnder != null) { 
                // Shows the object's actual sprite texture, which may be one of several possible
                // sprites.
                iconName = objectUnder.sprite.name;
                gText_under.text = objectUnder.name;
            } else {
                // With no object on the cell, the tile is shown, and every cell has one.
                Tile tile = tiles[player.x, player.y];
                iconName = tile.sprite.name;
                gText_under.text = tile.name;
            }
            icon_under = SpriteEngine.CreateSprite(iconName, DRAW_ICON_UNDER_X, DRAW_ICON_UNDER_Y);
            icon_under.depth = -210;
        }
        /// <summary>
        /// Update turn count and year.
        /// </summary>
        private static void UpdateTurn() {
            gText_turn.text = "Turn: " + turn;
            // Season and year are only redrawn on turns, so the text reflects the last turn taken.
            gText_seasonAndYear.text = Convert.ToString(currentSeason) + ", Year " + year;
            gText_finalturns.text = "You lasted " + turn + " turns.";
        }
        /// <summary>
        /// Update the flaming yellow outline depending on the context.
        /// </summary>
        private static void UpdateHighlights() {
            // Both use fake mode, so they test availability without acting. They are re-run after
            // each turn.
            overlay_pickup.enabled = PickUpItem(true);
            overlay_use.enabled = Use(true);
        }
        /// <summary>
        /// Update the hunger bar.
        /// </summary>
        private static void UpdateHunger() {
            // Slides the bar left by the missing hunger. At 70 hunger, x = 1164 − 30 = 1134, so
            // one pixel equals one hunger point.
            ui_hunger.SetX(DRAW_HUNGER_X - (GAMEPLAY_MAX_HUNGER - hunger));
        }
        /// <summary>
        /// Toggle the directory icon seen when the player is asking for a direction.
        /// </summary>
        /// <param name="toSet">True - activated, false - deactivated.</param>
        private static void ToggleDirections(bool toSet) {
            if (icon_directions != null) SpriteEngine.EraseGObject(icon_directions);
            icon_directions = null;
            if (toSet) {
                // Placed at the player's current sprite position, and erased again as soon as a
                // direction is chosen.
                icon_directions = SpriteEngine.CreateSprite("directions", player.sprite.position);
                icon_directions.depth = -11;
            }
        }
        /// <summary>
        /// Toggle the screen and ask whether the player quits or not (Also darkens the screen).
        /// </summary>
        /// <param name="toSet">True - activated, false - deactivated.</param>
        private static void ToggleQuitScreen(bool toSet) {
            overlay_quit.enabled = toSet;
        }
        private static void ToggleGameOver(bool toSet) {
            overlay_gameover.enabled = toSet;
            gText_finalturns.enabled = toSet;
            if (toSet) {
                // Only the player has a "dead" animation, so this relies on the dead sprite given
                // in Initialize.
                player.sprite.ChangeAnimation("dead");
            } else { 
                player.sprite.ChangeAnimation("idle");
            }
        }
        /// <summary>
        /// Loads an 'actual' texture from a file.
        /// Instead of fancy content pipelines, just use a simplified model of pure png loading.
        /// </summary>
        /// <param name="location">File location.</param>
        /// <param name="name">The name of the 'texture' (excluding the extension).</param>
        private static void LoadTextureFromFile(string location, string name) {
            FileStream stream = new FileStream(location, FileMode.Open);
            SpriteEngine.textures.Add(name, Texture2D.FromStream(SpriteEngine.graphics.GraphicsDevice, stream));
            stream.Close();
        }
        #endregion
        #region Gameplay Logic
        /// <summary>
        /// Uses the held item in an xy position one tile in front of the player.
        /// </summary>
        /// <param name="fake">Don't do anything, just find out if an item is held and if it's usable.</param>
        /// <returns></returns>
        private static bool Use(bool fake = false) {
            int locationX = player.x;
            int locationY = player.y;
            // Using an item on the object beneath the player
            Object obj = objects[locationX, locationY];
            if (obj != null) {
                // Use the first attack script of the held item on the creature
                if (heldItem != null) {
                    // UseItemCombination tries both directions: the held item's script for the
                    // object, and then the object's script for the held item.
                    if (UseItemCombination(heldItem, obj, locationX, locationY, fake)) return true;
                }
                // Use the default use script of the target object
                if (obj.useScript != null) {
                    if (HandleScript(obj.useScript, obj, null, locationX, locationY, fake)) return true;
                }
            }
            if (heldItem != null) {
                // Using an item on the tile underneath the player
                Tile tile = tiles[locationX, locationY];
                if (UseItemCombination(heldItem, tile, locationX, locationY, fake)) return true;
                // Use the default use script of the held thingy
                if (heldItem.useScript != null) {
                    if (HandleScript(heldItem.useScript, heldItem, null, locationX, locationY, fake)) return true;
                }
                if (heldItem.HasProperty("directionalusage")) {
                    if (!fake) {
                        // Directional use does not take a turn here. The turn passes later, when a
                        // direction is chosen and something runs.
                        AskForDirection();
                    } else {
                        // Fake use directional item - check for usage schemes
                        for (int y = -1; y < 2; y++) {
                            for (int x = -1; x < 2; x++) {
                                if (x != 0 || y != 0) {
                                    if (UseDirection(locationX + x, locationY + y, fake)) return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Uses an item on a creature, on an object and on a tile.
        /// </summary>
        /// <param name="item1">The first item.</param>
        /// <param name="item2">The second item.</param>
        /// <param name="targetX">The x pos.</param>
        /// <param name="targetY">The y pos.</param>
        /// <param name="fake">Don't do anything, just check if the item combination can fire off a job.</param>
        /// <returns>Such as in the functions described above.</returns>
        private static bool UseItemCombination(TileObjectOrCreature item1, TileObjectOrCreature item2, int targetX, int targetY, bool fake = false) {
            TileObjectOrCreature sourceItem = item1;
            TileObjectOrCreature targetItem = item2;
            // Use the first item's script on the second item
            for (int i = 0; i < 2; i++) { 
                if (i == 1) { // Then use the second item's script on the first item
                    sourceItem = item2;
                    targetItem = item1;
                }
                // Combination scripts are keyed by the exact target name, so names must match the
                // script files exactly.
                if (sourceItem.combinationScripts.ContainsKey(targetItem.name)) {
                    if (HandleScript(sourceItem.combinationScripts[targetItem.name], sourceItem, targetItem, targetX, targetY, fake)) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Use an item on a direction and try to find an object to use it on.
        /// </summary>
        /// <param name="targetX">The x pos to try to use the item on.</param>
        /// <param name="targetY">The y pos to try to use the item on.</param>
        /// <param name="fake">Don't do anything, just check if the itemcombination can fire off a job.</param>
        /// <returns></returns>
        private static bool UseDirection(int targetX, int targetY, bool fake = false) {
            // You cannot use something out of world bounds
            if (targetX < 0 || targetX >= WORLD_SIZE_X || targetY < 0 || targetY >= WORLD_SIZE_Y) {
                return false;
            }
            // Use the item on a creature!
            for (int i = 0; i < creatures.Count; i++) {
                Creature focusedCreature = creatures[i];
                if (focusedCreature.x == targetX && focusedCreature.y == targetY) {
                    if (UseItemCombination(heldItem, focusedCreature, targetX, targetY, fake)) {
                        return true;
                    }
                }
            }
            // Use the item on an object
            Object focusedObject = objects[targetX, targetY];
            if (focusedObject != null) {
                if (UseItemCombination(heldItem, focusedObject, targetX, targetY, fake)) {
                    return true;
                }
            }
            // Use the item on a tile
            Tile focusedTile = tiles[targetX, targetY];
            if (UseItemCombination(heldItem, focusedTile, targetX, targetY, fake)) return true;
            return false;
        }
        /// <summary>
        /// If a name script exists, call it.
        /// </summary>
        /// <param name="scriptName">The name of the script to call.</param>
        /// <param name="source">The source item.</param>
        /// <param name="target">The target item.</param>
        /// <param name="x">The x coord.</param>
        /// <param name="y">The y coord.</param>
        /// <param name="fake">If true, it shouldn't do anything externally, just see if executing it is still possible."/></param>
        /// <returns></returns>
        private static bool CallNamedScript(string scriptName, TileObjectOrCreature source, TileObjectOrCreature target, int x, int y, bool fake = false) {
            // An unknown name returns false, so branching to a missing script makes the whole
            // script fail.
            if (source.namedScripts.ContainsKey(scriptName)) return HandleScript(source.namedScripts[scriptName], source, target, x, y, fake);
            return false;
        }
        /// <summary>
        /// Executes a script using a script template from a file.
        /// </summary>
        /// <param name="script">The script</param>
        /// <param name="source">The source item.</param>
        /// <param name="target">The target item.</param>
        /// <param name="x">The x coord.</param>
        /// <param name="y">The y coord.</param>
        /// <param name="fake">If true, it shouldn't do anything externally, just see if executing it is still possible."/></param>
        private static bool HandleScript(Script script, TileObjectOrCreature source, TileObjectOrCreature target, int x, int y, bool fake = false) {
            // Run all it's command lines
            for (int i = 0; i < script.commandLines.Count; i++) {
                string line = script.commandLines[i];
                string f = FW(line);
                // Regular commandlines
                if (!fake) {
                    switch (f) {
                        // Create a held item
                        case "createheldobject":
                            string[] possibleEndResults = RBQM(line, script.commandLines, i); // Pick a random object from a list
                            // A list written as "{", then n entries, then "}" spans the command
                            // line plus n+1 lines. Adding n+1 lands on the closing "}", and the
                            // loop's own increment then steps past it, so the entries are never
                            // run as commands.
                            if (possibleEndResults.Length > 1) i += possibleEndResults.Length + 1;
                            CreateHeldItem(possibleEndResults[random.Next(possibleEndResults.Length)]);
                            break;
                        // Create a tile
                        case "createtile":
                            CreateTile(x, y, RBQ(line));
                            break;
                        // Log to the console
                        case "debug":
                            SpriteEngine.Log(RBQ(line));
                            break;
                        // Destroy the held object
                        case "destroyheld":
                            if (heldItem != null) {
                                DestroyHeldItem();
                            }
                            break;
                        // Destroy an object on the ground
                        case "destroyobjectonground":
                            if (objects[x, y] != null) {
                                DestroyObject(x, y);
                            }
                            break;
                        // Destroy the target object
                        case "destroytarget":
                            // Destroys the held item when it is the target, and otherwise whatever
                            // object lies at the current coordinates.
                            if (target == heldItem) {
                                DestroyHeldItem();
                            } else {
                                DestroyObject(x, y);
                            }
                            break;
                        // Destroy the source object
                        case "destroythis":
                            if (source == heldItem) {
                                DestroyHeldItem();
                            } else {
                                DestroyObject(x, y);
                            }
                            break;
                        // Spawn an object to youre feet
                        case "groundspawn":
                            possibleEndResults = RBQM(line, script.commandLines, i);
                            if (possibleEndResults.Length > 1) i += possibleEndResults.Length + 1;
                            // Spawns at the player's feet, not at the script's coordinates.
                            // Nothing happens if that cell is taken.
                            SpawnObject(possibleEndResults[random.Next(possibleEndResults.Length)], player.x, player.y);
                            break;
                        case "killself":
                            // Assumes the source is a creature. Scripts on tiles or objects using
                            // this command throw when cast.
                            Creature creatureSource = (Creature)source;
                            DeleteCreature(creatureSource);
                            break;
                        // Move away from the player
                        case "moveawayfromplayer":
                            creatureSource = (Creature)source;
                            int relativeX = creatureSource.x - player.x;
                            int relativeY = creatureSource.y - player.y;
                            // Reduces the offset to its sign. A creature at (10, 5) with the
                            // player at (7, 5) gets (1, 0).
                            if (relativeX != 0) relativeX /= Math.Abs(relativeX);
                            if (relativeY != 0) relativeY /= Math.Abs(relativeY);
                            // If the diagonal step is blocked, it falls back to the horizontal
                            // step alone, then the vertical one. A creature on the player's cell
                            // has (0, 0) and does not move.
                            if (!MoveCreatureRelative(creatureSource, relativeX, relativeY)) {
                                bool didXMove = false;
                                if (relativeX != 0) {
                                    didXMove = MoveCreatureRelative(creatureSource, relativeX, 0);
                                }
                                if (!didXMove) {
                                    if (relativeY != 0) {
                                        MoveCreatureRelative(creatureSource, 0, relativeY);
                                    }
                                }
                            }
                            break;
                        // Move the target using relative movement
                        case "movetarget":
                            creatureSource = (Creature)source;
                            // Moves the source creature to the script's current coordinates,
                            // usually the ones picked by "targetnearby".
                            MoveCreature(creatureSource, x, y);
                            break;
                        // Reduce the hunger bar by an amount
                        case "reducehunger":
                            // Adds the number to the bar, capped at the maximum. A negative number
                            // lowers it.
                            RestoreHungerBar(Convert.ToInt32(RBQ(line)));
                            break;
                        case "sound":
                            PlaySound(RBQ(line));
                            break;
                        // Spawn an object on a location
                        case "spawn":
                            possibleEndResults = RBQM(line, script.commandLines, i);
                            if (possibleEndResults.Length > 1) i += possibleEndResults.Length + 1;
                            SpawnObject(possibleEndResults[random.Next(possibleEndResults.Length)], x, y);
                            break;
                        // Spawn a creature on a location
                        case "spawncreature":
                            SpawnCreature(RBQ(line), x, y);
                            break;
                        // Go to a targetnearby script
                        case "targetnearby":
                            bool targetConfirmed = false;
                            while (!targetConfirmed) {
                                // Picks one of the eight neighbours, retrying until it is inside
                                // the world. The new x and y replace the coordinates for every
                                // later line of this script.
                                int rnd1 = random.Next(3) - 1;
                                int rnd2 = random.Next(3) - 1;
                                if (rnd1 != 0 || rnd2 != 0) {
                                    int newX = x + rnd1;
                                    int newY = y + rnd2;
                                    if (newX >= 0 && newX < WORLD_SIZE_X) {
                                        if (newY >= 0 && newY < WORLD_SIZE_Y) {
                                            targetConfirmed = true;
                                            x = newX; y = newY;
                                        }
                                    }
                                }
                            }
                            break;
                        // Decrement a variable
                        case "decvar":
                            string[] lineInfo = CS(line);
                            int amount = -1;
                            // decvar subtracts 1 by default, or the given amount. For example,
                            // `decvar "food","3"` subtracts 3.
                            if (lineInfo.Length > 1) amount = -Convert.ToInt32(RBQ(lineInfo[1]));
                            source.ChangeVar(RBQ(lineInfo[0]), amount);
                            break;
                        // Increment a variable
                        case "incvar":
                            lineInfo = CS(line);
                            amount = 1;
                            if (lineInfo.Length > 1) amount = Convert.ToInt32(RBQ(lineInfo[1]));
                            source.ChangeVar(RBQ(lineInfo[0]), amount);
                            break;
                        // Set a variable
                        case "setvar":
                            lineInfo = CS(line);
                            // setvar without an amount sets the variable to 0.
                            amount = 0;
                            if (lineInfo.Length > 1) amount = Convert.ToInt32(RBQ(lineInfo[1]));
                            source.SetVar(RBQ(lineInfo[0]), amount);
                            break;
                    }
                }
                // If the game wants to be fake, also fake any functions called from here (even though it can just return true execution after that anyway)
                // Conditionals
                switch(f) {
                    // Branch to the call name if variables are equal         
                    case "BEQ":
                    case "branchifequals":
                        string[] lineInfo = CS(line);
                        // Comparisons are integer only, and the second value must be a plain
                        // number.
                        if (source.ReadVar(RBQ(lineInfo[0])) == Convert.ToInt32(RBQ(lineInfo[1]))) {
                            // A taken branch returns right away with the named script's result.
                            // Lines after the branch in this script never run.
                            return CallNamedScript(RBQ(lineInfo[2]), source, target, x, y, fake);
                        }
                        break;
                    // Branch to the call name if the variable is less than a certain amount
                    case "BLT":
                    case "branchifless":
                        lineInfo = CS(line);
                        if (source.ReadVar(RBQ(lineInfo[0])) < Convert.ToInt32(RBQ(lineInfo[1]))) {
                            return CallNamedScript(RBQ(lineInfo[2]), source, target, x, y, fake);
                        }
                        break;
                    // Branch to the call name if the variable is more than a certain amount
                    case "BMT":
                    case "branchifmore":
                        lineInfo = CS(line);
                        if (source.ReadVar(RBQ(lineInfo[0])) > Convert.ToInt32(RBQ(lineInfo[1]))) {
                            return CallNamedScript(RBQ(lineInfo[2]), source, target, x, y, fake);
                        }
                        break;
                    // Branch to the call name if variables are not equal
                    case "BNE":
                    case "branchifnotequal":
                        lineInfo = CS(line);
                        if (source.ReadVar(RBQ(lineInfo[0])) != Convert.ToInt32(RBQ(lineInfo[1]))) {
                            return CallNamedScript(RBQ(lineInfo[2]), source, target, x, y, fake);
                        }
                        break;
                    // Distance of XY function from player to branch to a name
                    case "distancefromplayer":
                        lineInfo = CS(line);
                        // Steps are counted Manhattan style, so (3, 4) away is distance 7. The
                        // branch is taken when strictly closer than the given value.
                        int distance = Math.Abs(player.x - x) + Math.Abs(player.y - y);
                        if (distance < Convert.ToInt32(RBQ(lineInfo[0]))) {
                            if (lineInfo.Length > 1) {
                                return CallNamedScript(RBQ(lineInfo[1]), source, target, x, y, fake);
                            } else return false;
                        }
                        break;
                    // Branch to a name unless the ground underneath the player is free
                    case "groundisfree": 
                        if (objects[player.x, player.y] != null) {
                            return CallNamedScript(RBQ(line), source, target, x, y, fake);
                        }
                        break;
                    // Branch to a name unless something is being held
                    case "holdingitem":
                        if (heldItem == null) {
                            return CallNamedScript(RBQ(line), source, target, x, y, fake);
                        }
                        break;
                    // Branch to a name unless the source (this is held) is the held item
                    case "itemisheld":
                        if (heldItem != source) {
                            return CallNamedScript(RBQ(line), source, target, x, y, fake);
                        }
                        break;
                    // Branch to a name unless the source (this is held) is not the held item
                    case "itemnotheld":
                        if (heldItem == source) {
                            return CallNamedScript(RBQ(line), source, target, x, y, fake);
                        }
                        break;
                    case "jump":
                        return CallNamedScript(RBQ(line), source, target, x, y, fake);
                    // Branch to a name unless the player is holding nothing
                    case "nohelditem":
                        if (heldItem != null) {
                            return CallNamedScript(RBQ(line), source, target, x, y, fake);
                        }
                        break;
                    // Branch to a name if the source is on the edge of the map
                    case "notnearedge":
                        Creature creature = (Creature)source;
                        // Takes the branch when the source creature is on any border row or
                        // column. Assumes the source is a creature.
                        if (creature.x == 0 || creature.x == WORLD_SIZE_X - 1 || creature.y == 0 || creature.y == WORLD_SIZE_Y - 1) {
                            return CallNamedScript(RBQ(line), source, target, x, y, fake);
                        }
                        break;
                    // Branch to a name if the given coordinate is not free of solids
                    case "notsolid":
                        // The source is excluded, so a creature standing on the cell does not
                        // block itself.
                        if (CheckAllSolid(x, y, source)) {
                            return CallNamedScript(RBQ(line), source, target, x, y, fake);
                        }
                        break;
                    // Branch to a name if summer
                    case "notsummer":
                        if (currentSeason == Season.Summer) {
                            return CallNamedScript(RBQ(line), source, target, x, y, fake);
                        }
                        break;
                    // Branch to a name if winter
                    case "notwinter":
                        if (currentSeason == Season.Winter) {
                            return CallNamedScript(RBQ(line), source, target, x, y, fake);
                        }
                        break;  
                    // Branch to a name unless there is an object on the ground
                    case "objectonground":
                        if (objects[player.x, player.y] == null) {
                            return CallNamedScript(RBQ(line), source, target, x, y, fake);
                        }
                        break;
                    // Branch to a name based on random chance
                    case "random":
                        // In fake mode a random branch cannot be rolled, so the whole script
                        // counts as runnable. A script that depends on a random branch will
                        // therefore always show as usable in the highlights.
                        if (fake) return true; // Be careful when using a "one-or-all" random branch too many times in a script!
                        lineInfo = CS(line);
                        // The branch is taken when the roll is above the given value. A value of
                        // "0.3" branches about 70% of the time and falls through about 30% of the
                        // time. With no name after the value, the script stops and reports false.
                        if (random.NextDouble() > ReadFloat(RBQ(lineInfo[0]))) {
                            if (lineInfo.Length > 1) {
                                return CallNamedScript(RBQ(lineInfo[1]), source, target, x, y, fake);
                            }
                            return false;
                        }
                        break;
                    // Branch to a name unless the xy location given is free of objects
                    case "targetgroundisfree":
                        if (objects[x, y] != null) {
                            return CallNamedScript(RBQ(line), source, target, x, y, fake);
                        }
                        break;
                    // Branch to a name unless the xy location given contains an object
                    case "targetobjectonground":
                        if (objects[x, y] == null) {
                            return CallNamedScript(RBQ(line), source, target, x, y, fake);
                        }
                        break;
                    // Branch to a name if the tile property is true
                    case "tilenotproperty":
                        lineInfo = CS(line);
                        // Takes the branch when the tile at the current coordinates has the
                        // property. Without a name given, the script stops with false.
                        if (tiles[x, y].HasProperty(RBQ(lineInfo[0]))) {
                            if (lineInfo.Length > 1) {
                                return CallNamedScript(RBQ(lineInfo[1]), source, target, x, y, fake);
                            } else return false;
                        }
                        break;
                }
            }
            // A script that reaches its last line without branching counts as executed. An empty
            // script also returns true, so it always makes an item usable.
            return true;

        }
        /// <summary>
        /// Reads a string with both commas and dots into a float.
        /// Python is better than C# at reading this informaton (WTF 59*2.1 != 123.90)
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private static float ReadFloat(string source) {
            try {
                float result = 0;
                // Contains a dot
                if (source.Contains(".")) {
                    string[] sourceSplit = source.Split('.');
                    // The integer and fraction parts are parsed separately and joined. "2.5" gives
                    // 2 + 5/10 = 2.5, and "0,25" gives 0 + 25/100 = 0.25, whatever the culture's
                    // decimal separator. Only the first two parts are used, so "1.2.3" reads as
                    // 1.2.
                    result = (float.Parse(sourceSplit[0]) + float.Parse(sourceSplit[1]) / (float)Math.Pow(10, sourceSplit[1].Length));
                }
                // Contains a comma
                else if (source.Contains(",")) {
                    string[] sourceSplit = source.Split(',');
                    result = (float.Parse(sourceSplit[0]) + float.Parse(sourceSplit[1]) / (float)Math.Pow(10, sourceSplit[1].Length));
                }
                // Otherwise, it works
                else result = float.Parse(source);
                   // Whole number, that's it, or just a number
                return result;
            } catch (Exception) {
                // Any text that cannot be parsed reads as 0. In a "random" branch, 0 means almost
                // every roll takes the branch.
                return 0.0f;
            }
        }
        #endregion
        #region Loading Scripts
        /// <summary>
        /// Loads all scripts from the .dat files (tiles, objects and guy-friendly guys).
        /// </summary>
        private static void LoadScripts() {
            // Tiles = 0, objects = 1
            for (int mode = 0; mode < 2; mode++) {
                // Tiles load in pass 0 and objects in pass 1. The file format is shared, and only
                // the base type and the target dictionary differ.
                FileInfo[] Files = null;
                if (mode == 0) {
                    // Clear the tiles in advance (if they already exist)
                    Tile.baseTiles = new Dictionary<string, Tile>();
                    DirectoryInfo d = new DirectoryInfo("Data/scripts/tiles/");
                    Files = d.GetFiles();
                } else if (mode == 1) {
                    Object.baseObjects = new Dictionary<string, Object>();
                    DirectoryInfo d = new DirectoryInfo("Data/scripts/objects/");
                    Files = d.GetFiles();
                }
                foreach (FileInfo info in Files) {
                    if (info.Name.EndsWith(".dat")) {
                        StreamReader sr = new StreamReader(info.FullName);
                        // Load the base
                        TileOrObject loadedTileOrObject = null;
                        if (mode == 0) {
                            loadedTileOrObject = new Tile();
                        }
                        if (mode == 1) {
                            loadedTileOrObject = new Object();
                        }
                        // Load the specific shits
                        Script script = null;
                        ScriptLoadMode loadMode = ScriptLoadMode.None;
                        while (!sr.EndOfStream) {
                            string inputline = sr.ReadLine();
                            string f = FW(inputline);
                            // FW skips leading spaces, so indented "//" lines are ignored too.
                            if (f != "" && !f.StartsWith("//")) { // Ignore empty lines and lines starting with '//'
                                switch (loadMode) {
                                    case ScriptLoadMode.None:
                                        switch (f) {
                                            case "[tile]":
                                                loadMode = ScriptLoadMode.Tile;
                                                break;
                                            case "[object]":
                                                loadMode = ScriptLoadMode.Object;
                                                break;
                                            case "[properties]":
                                                loadMode = ScriptLoadMode.Properties;
                                                break;
                                            case "[use]":
                                                loadMode = ScriptLoadMode.UseScript;
                                                script = new Script();
                                                break;
                                            case "[combination]":
                                                loadMode = ScriptLoadMode.CombinationScript;
                                                script = new Script();
                                                break;
                                            case "[update]":
                                                loadMode = ScriptLoadMode.UpdateScript;
                                                script = new Script();
                                                break;
                                            case "[namedscript]":
                                                loadMode = ScriptLoadMode.NamedScript;
                                                script = new Script();
                                                break;
                                        }
                                        break;
                                    case ScriptLoadMode.Object:
                                    case ScriptLoadMode.Tile:
                                        switch (f) {
                                            case "[/tile]":
                                            case "[/object]":
                                                loadMode = ScriptLoadMode.None;
                                                break;
                                            case "name":
                                                loadedTileOrObject.name = RBQ(inputline);
                                                break;
                                            case "sprite":
                                                // A "{" value makes RBQM read more lines from the
                                                // file itself, up to the "}" line.
                                                loadedTileOrObject.possibleSprites = RBQM(inputline, sr);
                                                break;
                                        }
                                        break;
                                    case ScriptLoadMode.Properties:
                                        switch (f) {
                                            case "[/properties]":
                                                loadMode = ScriptLoadMode.None;
                                                break;
                                            default:
                                                loadedTileOrObject.AddProperty(f);
                                                break;
                                        }
                                        break;
                                    case ScriptLoadMode.UseScript:
                                    case ScriptLoadMode.CombinationScript:
                                    case ScriptLoadMode.UpdateScript:
                                    case ScriptLoadMode.NamedScript:
                                        // Command lines are stored raw, leading spaces included.
                                        // FW handles the indentation later, when the script runs.
                                        switch (FW(inputline)) {
                                            // Change the name of the target
                                            case "name":
                                                script.name = RBQ(inputline);
                                                break;
                                            // Change the name of the target
                                            case "target":
                                                script.target = RBQ(inputline);
                                                break;
                                            // End the script
                                            case "[/combination]":
                                                // Dictionary.Add throws on a duplicate key, so one
                                                // file cannot hold two combinations for the same
                                                // target.
                                                loadedTileOrObject.combinationScripts.Add(script.target, script);
                                                script = null;
                                                loadMode = ScriptLoadMode.None;
                                                break;
                                            case "[/namedscript]":
                                                loadedTileOrObject.namedScripts.Add(script.name, script);
                                                script = null;
                                                loadMode = ScriptLoadMode.None;
                                                break;
                                            case "[/update]":
                                                loadedTileOrObject.updateScript = script;
                                                script = null;
                                                loadMode = ScriptLoadMode.None;
                                                break;
                                            case "[/use]":
                                                loadedTileOrObject.useScript = script;
                                                script = null;
                                                loadMode = ScriptLoadMode.None;
                                                break;
                                            
                                            // Save everything else as commandline
                                            default:
                                                script.commandLines.Add(inputline);
                                                break;
                                        }
                                        break;
                                }
                            }
                        }
                        sr.Close();
                        if (mode == 0) {
                            // Every file needs a unique name. A duplicate name, or a missing one,
                            // makes Add throw.
                            Tile.baseTiles.Add(loadedTileOrObject.name, (Tile)loadedTileOrObject);
                        } else if (mode == 1) {
                            Object.baseObjects.Add(loadedTileOrObject.name, (Object)loadedTileOrObject);
                        }
                    }
                }
            }
            // Clear the creatures in advance (if they already exist)
            FileInfo[] moreFiles = null;
            Creature.baseCreatures = new Dictionary<string, Creature>();
            DirectoryInfo moreD = new DirectoryInfo("Data/scripts/creatures/");
            moreFiles = moreD.GetFiles();
            foreach (FileInfo info in moreFiles) {
                if (info.Name.EndsWith(".dat")) {
                    StreamReader sr = new StreamReader(info.FullName);
                    // Load the specific shits
                    Script script = null;
                    ScriptLoadMode loadMode = ScriptLoadMode.None;
                    // Creature files have no "[use]" section, so a creature can only be acted on
                    // through combinations.
                    Creature loadedCreature = new Creature();
                    while (!sr.EndOfStream) {
                        string inputline = sr.ReadLine();
                        string f = FW(inputline);
                        if (f != "" && !f.StartsWith("//")) { // Ignore empty lines and lines starting with '//'
                            switch (loadMode) {
                                case ScriptLoadMode.None:
                                    switch (f) {
                                        case "[combination]":
                                            loadMode = ScriptLoadMode.CombinationScript;
                                            script = new Script();
                                            break;
                                        case "[creature]":
                                            loadMode = ScriptLoadMode.Creature;
                                            break;
                                        case "[namedscript]":
                                            loadMode = ScriptLoadMode.NamedScript;
                                            script = new Script();
                                            break;
                                        case "[properties]":
                                            loadMode = ScriptLoadMode.Properties;
                                            break;
                                        case "[update]":
                                            loadMode = ScriptLoadMode.UpdateScript;
                                            script = new Script();
                                            break;
                                    }
                                    break;
                                case ScriptLoadMode.Creature:
                                    switch (f) {
                                        case "name":
                                            loadedCreature.name = RBQ(inputline);
                                            break;
                                        case "sprites":
                                            loadedCreature.spriteNames = RBQM(inputline, sr);
                                            break;
                                        case "[/creature]":
                                            loadMode = ScriptLoadMode.None;
                                            break;
                                    }
                                    break;
                                case ScriptLoadMode.Properties:
                                    switch (f) {
                                        case "[/properties]":
                                            loadMode = ScriptLoadMode.None;
                                            break;
                                        default:
                                            loadedCreature.AddProperty(f);
                                            break;
                                    }
                                    break;
                                case ScriptLoadMode.CombinationScript:
                                case ScriptLoadMode.UpdateScript:
                                case ScriptLoadMode.NamedScript:
                                    switch (FW(inputline)) {
                                        // Change the name of the target
                                        case "name":
                                            script.name = RBQ(inputline);
                                            break;
                                        // Change the name of the target
                                        case "target":
                                            script.target = RBQ(inputline);
                                            break;
                                        // End the script
                                        case "[/combination]":
                                            loadedCreature.combinationScripts.Add(script.target, script);
                                            script = null;
                                            loadMode = ScriptLoadMode.None;
                                            break;
                                        case "[/namedscript]":
                                            loadedCreature.namedScripts.Add(script.name, script);
                                            script = null;
                                            loadMode = ScriptLoadMode.None;
                                            break;
                                        case "[/update]":
                                            loadedCreature.updateScript = script;
                                            script = null;
                                            loadMode = ScriptLoadMode.None;
                                            break;

                                        // Save everything else as commandline
                                        default:
                                            script.commandLines.Add(inputline);
                                            break;
                                    }
                                    break;
                            }
                        }
                    }
                    sr.Close();
                    // Same rule as for tiles: creature names must be unique and non-null.
                    Creature.baseCreatures.Add(loadedCreature.name, loadedCreature);
                }
            }
        }
        #endregion

        #region World Generation
        /// <summary>
        /// Generates a brand new orange cube world!
        /// </summary>
        private static void GenerateWorld() {
            // Generate the basetile in advance
            string basetile = "void";
            // Spawn is a struct, so each "[spawn]" block starts from a fresh copy. Every field has
            // to be reset there, because min and max are only set by their own lines.
            Spawn spawn = default(Spawn);
            // Load spawned shit from lines
            List<Spawn> spawns = new List<Spawn>();
            // Possible load modes
            ScriptLoadMode mode = ScriptLoadMode.None;

            // Spawning a world from a file is actually worldgen being in file format (I know it's hacky)
            string outlinetile = "Void";
            List<string> outlineexceptions = new List<string>();
            // Lines run strictly in file order. "basetile" must come before "outline" and any
            // "[spawn]" block, because those read tiles[x, y].name and every cell must already
            // hold a tile.
            StreamReader sr = new StreamReader("Data/scripts/system/worldgeneration.dat");
            while (!sr.EndOfStream) {
                string line = sr.ReadLine();
                switch (mode) {
                    case ScriptLoadMode.None:
                        switch (FW(line)) {
                            case "[spawn]":
                                spawn = new Spawn();                                
                                spawn.acceptedTiles = new List<string>();
                                spawn.spreadtilesMin = 0;
                                spawn.spreadtilesMax = 0;
                                spawn.spawnCreature = "";
                                spawn.spawnObject = "";
                                spawn.spawnTile = "";
                                mode = ScriptLoadMode.Spawn;
                                break;
                            case "basetile":
                                // In a basetile line, there might be many basetiles to choose from!
                                string[] basetiles = RBQM(line, sr);
                                // Only one base tile is picked from the list, and it fills the
                                // whole map.
                                basetile = basetiles[random.Next(basetiles.Length)];
                                for (int y = 0; y < WORLD_SIZE_Y; y++) {
                                    for (int x = 0; x < WORLD_SIZE_X; x++) {
                                        CreateTile(x, y, basetile);
                                    }
                                }
                                break;
                            case "outline":
                                // Indentify entered tile
                                string outlinetiletypeused = RBQ(line);
                                // Outline
                                if (!outlineexceptions.Contains(outlinetiletypeused)) {
                                    outlineexceptions.Add(outlinetiletypeused);
                                }
                                for (int y = 0; y < WORLD_SIZE_Y; y++) {
                                    for (int x = 0; x < WORLD_SIZE_X; x++) {
                                        // No outlinetile if it's in exceptions
                                        bool changenow = false;
                                        if (!outlineexceptions.Contains(tiles[x, y].name)) { 
                                            for (int relativeY = -1; relativeY < 2; relativeY++) {
                                                for (int relativeX = -1; relativeX < 2; relativeX++) {
                                                    // Only the four orthogonal neighbours count: the
                                                    // centre and the four diagonals are skipped. A cell
                                                    // touching the outlined type only at a corner keeps
                                                    // its tile.
                                                    bool orthogonal = false; // Stops this from being a diagonal check
                                                    if (relativeY == 0) {
                                                        if (relativeX != 0) {
                                                            orthogonal = true;
                                                        }
                                                    } else {
                                                        if (relativeX == 0) orthogonal = true;
                                                    }
                                                    if (orthogonal) {
                                                        // Check if the tiles around are of the same type as the one we are checking
                                                        int newx = x + relativeX;
                                                        int newy = y + relativeY;
                                                        if (newx >= 0 && newx < WORLD_SIZE_X && newy >= 0 && newy < WORLD_SIZE_Y) {
                                                            // Cells converted earlier in this same pass are
                                                            // already the outline tile. This only matters if the
                                                            // outline tile has the same name as the outlined
                                                            // type.
                                                            if (tiles[newx, newy].name == outlinetiletypeused) changenow = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (changenow) {
                                            CreateTile(x, y, outlinetile);
                                        }
                                    }
                                }
                                break;
                            case "setoutlineexception":
                                // Set an exception that won't be outlined (use5ually around the spawn points)
                                outlineexceptions.Add(RBQ(line));
                                break;
                            case "setoutlinetile":
                                // Set the outline tile (why 'tile' and not 'object'? Because the outline is a tile, y'know)
                                outlinetile = RBQ(line);
                                break;
                        }
                        break;
                    case ScriptLoadMode.Spawn:
                        switch (FW(line)) {
                            // Add a tile-of-choice to the accepted tiles
                            case "accept":
                                spawn.acceptedTiles.Add(RBQ(line));
                                break;
                            // Spawn multiple objects
                            case "min":
                                spawn.min = Convert.ToInt32(RBQ(line));
                                break;
                            case "max":
                                spawn.max = Convert.ToInt32(RBQ(line));
                                break;
                            // Creature that is spawned?
                            case "spawncreature":
                                string[] createditems = RBQM(line, sr);
                                // The choice from a "{...}" list is made once per block, so every
                                // copy spawned by one block is the same kind.
                                spawn.spawnCreature = createditems[random.Next(createditems.Length)];
                                break;
                            // Object that is spawned?
                            case "spawnobject":
                                createditems = RBQM(line, sr);
                                spawn.spawnObject = createditems[random.Next(createditems.Length)];
                                break;
                            // Tile that is spawned?
                            case "spawntile":
                                createditems = RBQM(line, sr);
                                spawn.spawnTile = createditems[random.Next(createditems.Length)];
                                break;
                            // A patch of tiles that will be spawned
                            case "spreadtilesmin":
                                spawn.spreadtilesMin = Convert.ToInt32(RBQ(line));
                                break;
                            case "spreadtilesmax":
                                spawn.spreadtilesMax = Convert.ToInt32(RBQ(line));
                                break;
                            case "[/spawn]":
                                // Spawn the number between min and max
                                int amountToSpawn = spawn.min + random.Next(spawn.max - spawn.min + 1);
                                for (int i = 0; i < amountToSpawn; i++) {
                                    // Pick free spot
                                    bool spotFound = false;
                                    while (!spotFound) { 
                                        int randomX = random.Next(WORLD_SIZE_X);
                                        int randomY = random.Next(WORLD_SIZE_Y);
                                        // Each spawn block spawns only one kind of thing. An
                                        // object wins over a tile, and a tile wins over a
                                        // creature, when several are set.
                                        if (spawn.spawnObject != "") {
                                            // Objects need an empty cell whose tile is on the
                                            // accept list. With no accepted tiles, or no such free
                                            // cell, this loop never ends.
                                            if (objects[randomX, randomY] == null) {
                                                if (spawn.acceptedTiles.Contains(tiles[randomX, randomY].name)) {
                                                    spotFound = true;
                                                }
                                            }
                                            // Spawn the asked-for object!
                                            if (spotFound) {
                                                Object objectToSpawn = new Object(spawn.spawnObject, true);
                                                SetSpritePosition(objectToSpawn.sprite, randomX, randomY);
                                                objects[randomX, randomY] = objectToSpawn;
                                            }
                                        } else if (spawn.spawnTile != "") {
                                            // Tile spawns ignore the accept list. Any spot not
                                            // already holding that tile is taken.
                                            if (tiles[randomX, randomY].name != spawn.spawnTile) {
                                                spotFound = true;
                                            }
                                            // Spawn the asked-for tile! (Yay :D)
                                            if (spotFound) {
                                                // Spawns some nifty sorceries around the spot
                                                CreateTile(randomX, randomY, spawn.spawnTile);
                                                // Spreads multiple tiles around the spot
                                                if (spawn.spreadtilesMax > 0) {
                                                    // Gives a spread count from spreadtilesMin to
                                                    // spreadtilesMax inclusive. For 3 and 6 this is
                                                    // Next(4) + 3, so 3 to 6 extra tiles.
                                                    int spreadtiles = random.Next(spawn.spreadtilesMax - spawn.spreadtilesMin + 1) + spawn.spreadtilesMin;
                                                    for (int i2 = 0; i2 < spreadtiles; i2++) {
                                                        int tempX = randomX;
                                                        int tempY = randomY;
                                                        spotFound = false;
                                                        // Each extra tile starts a fresh walk from the
                                                        // centre spot, so patches grow outward as connected
                                                        // blobs.
                                                        while(!spotFound) {
                                                            // A random walk of one step in any of the 8
                                                            // directions, or standing still, until it reaches a
                                                            // tile that is not already the spawned tile. Leaving
                                                            // the world resets the walk to the centre spot. A
                                                            // fully converted area makes the walk run on until
                                                            // it finds any other tile.
                                                            tempX += random.Next(3) - 1;
                                                            tempY += random.Next(3) - 1;
                                                            if (tempX < 0 || tempX >= WORLD_SIZE_X || tempY < 0 || tempY >= WORLD_SIZE_Y) {
                                                                tempX = randomX;
                                                                tempY = randomY;
                                                            } else { // No solid keeps the tempX and tempY same, which keeps the loop endlessly going until it reluctantly finds a floor.
                                                                if (tiles[tempX, tempY].name != spawn.spawnTile) { 
                                                                    CreateTile(tempX, tempY, spawn.spawnTile);
                                                                    spotFound = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                         // Spawn the asked-for creature!
                                         else if (spawn.spawnCreature != "") {
                                            if (spawn.acceptedTiles.Contains(tiles[randomX, randomY].name)) {
                                                // The null exception makes every creature count as
                                                // blocking, so two generated creatures never share a
                                                // cell. The player is not created yet, and
                                                // CheckCreatureSolid skips the player while it is
                                                // null.
                                                if (!CheckAllSolid(randomX, randomY, null)) {
                                                    spotFound = true;
                                                }
                                            }
                                            if (spotFound) {
                                                SpawnCreature(spawn.spawnCreature, randomX, randomY);
                                            }
                                         }
                                    }
                                }
                                mode = ScriptLoadMode.None;
                                break;
                        }
                        break;
                }
            }
            sr.Close();
        }
        #endregion
        #region Support Functions
        /// <summary>
        /// Split a raw input line (with commas) into an array of strings.
        /// </summary>
        /// <param name="inputline">The raw input line.</param>
        /// <returns></returns>
        private static string[] CS(string inputline) {
            // A plain split with no trimming and no quote handling. Commas inside quotes also
            // split, and RBQ then strips the quotes from each part.
            return inputline.Split(new string[] { "," }, StringSplitOptions.None);
        }
        /// <summary>
        /// Find the first word in a line.
        /// </summary>
        /// <param name="inputline">The line.</param>
        /// <returns></returns>
        private static string FW(string inputline) {
            // Eat up all spaces in the beginning of the line
            while (inputline.StartsWith(" ")) {
                // Only spaces are stripped, not tabs.
                inputline = inputline.Substring(1);
            }
            string[] result = inputline.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            // A blank or space-only line gives "", which callers treat as a line to ignore.
            if (result.Length == 0) return "";
            return result[0];
        }
        /// <summary>
        /// Return the contents of a line between "".
        /// </summary>
        /// <param name="inputline">The line.</param>
        /// <returns></returns>
        private static string RBQ(string inputline) {
            // Return a block of text between ""
            if (inputline.Contains("\"")) {
                int firstBracket = inputline.IndexOf("\"");
                int lastBracket = inputline.LastIndexOf("\"");
                // Needs a pair of quotes. With one quote or none, the result is "". With several,
                // everything from the first to the last quote is kept, so `"a","b"` gives `a","b`.
                if (firstBracket != lastBracket) {
                    return inputline.Substring(firstBracket + 1, lastBracket - firstBracket - 1);
                }
            }
            return "";
        }
        /// <summary>
        /// Return a string array of multiple choices in  a script.
        /// Usually between {}.
        /// </summary>
        /// <param name="inputline">The original script line</param>
        /// <param name="sr">The streamreader (needed for on-the-go loading of next lines)</param>
        /// <returns></returns>
        private static string[] RBQM(string inputline, StreamReader sr) {
            // Read between {}! Return a massive chunk again
            string[] result = new string[] { RBQ(inputline) };
            // A value of exactly "{" starts a list. Each following line is read by its quoted
            // content until a line whose quoted content is "}".
            if (result[0] == "{") {
                List<string> results = new List<string>();
                bool finished = false;
                while (!finished) {
                    // A file that ends before "}" makes ReadLine return null here.
                    string newline = RBQ(sr.ReadLine());
                    if (newline == "}") {
                        finished = true;
                    } else {
                        results.Add(newline);
                    }
                }
                return results.ToArray();
            }
            return result;
        }
        /// <summary>
        /// Return a string array of multiple choices 
        /// from a location in a text line list of strings.
        /// </summary>
        /// <param name="inputline"The input line of the text (to check for the first element).</param>
        /// <param name="fullText">The full text.</param>
        /// <param name="location">The location of the original spot.</param>
        /// <returns></returns>
        private static string[] RBQM(string inputline, List<string> fullText, int location) {
            // Read between {}! Return a massive chunk again
            string[] result = new string[] { RBQ(inputline) };
            if (result[0] == "{") {
                List<string> results = new List<string>();
                bool finished = false;
                while (!finished) {
                    location++;
                    // Reads script lines ahead of the current one but does not move the caller's
                    // index. The caller has to skip the list itself.
                    string newline = RBQ(fullText[location]);
                    if (newline == "}") {
                        finished = true;
                    } else {
                        results.Add(newline);
                    }
                }
                return results.ToArray();
            }
            return result;
        }
        #endregion

        private static void InitializeAudio() {
            sounds = new Dictionary<string, SoundEffect>();
            string rootDir = game1.Content.RootDirectory + "/" + "Sound/";

            DirectoryInfo d = new DirectoryInfo(rootDir);
            FileInfo[] Files = d.GetFiles("*.xnb", SearchOption.AllDirectories);
            for (int i = 0; i < Files.Length; i++) {
                string location = Files[i].FullName;
                location = location.Replace("\\", "/");
                string name = location.Substring(location.LastIndexOf("/") + 1);
                // Strips ".xnb", so a sound is keyed by its bare file name, relative to "Sound/".
                name = name.Substring(0, name.Length - 4);

                SoundEffect sound = game1.Content.Load<SoundEffect>("Sound/" + name);
                sound.Name = name;
                sounds.Add(name, sound);
            }
        }

        private static void PlaySound(string name) {
            // Unknown sound names are silently ignored, so scripts can name sounds that are not
            // present.
            if (sounds.ContainsKey(name)) {
                sounds[name].Play();
            }
        }

        private struct Spawn {
            public string spawnCreature;
            public string spawnObject;
            public string spawnTile;
            public int min;
            public int max;
            public List<string> acceptedTiles;
            public int spreadtilesMin;
            public int spreadtilesMax;
        }
    }
}
