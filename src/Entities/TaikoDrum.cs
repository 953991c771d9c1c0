/*
 * Runs a rhythm-game drum synced to the cassette block beat. Each frame TaikoDrum.Update reads the
 * beat counters of the level's CassetteBlockManager. When a swap boundary is reached,
 * AdvancePattern takes one character from the pattern. It flashes the drum, emits particles and
 * spawns a TaikoNote that travels at Bpm pixels per second. Touching a don note kills the player
 * and touching a kat note bounces them. Both kinds freeze, and the drum stops advancing, while the
 * session flag "wc2_jaunt_thehorrors" is set.
 */
using System;
using System.Reflection;
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste.Mod.VSRGEngineHelper.Entities
{
    [CustomEntity("VSRGEngineHelper/TaikoDrum", "FusionCollab2025/TaikoDrum")]
    [Tracked(false)]
    public class TaikoDrum : Entity
    {
        public enum Directions { Up, Down, Left, Right }

        /// <summary>
        /// The full pattern string, which CurrentPattern restarts from once its last character has
        /// been consumed.
        /// </summary>
        public string Pattern;
        /// <summary>
        /// The characters not yet played. Its first character is the next one AdvancePattern
        /// consumes.
        /// </summary>
        public string CurrentPattern;
        public int Bpm;
        public Directions Direction;
        public bool Silent;

        ParticleType katHit;
        ParticleType donHit;

        /// <summary>
        /// Textures in the order don right, don left, kat right, kat left. AdvancePattern picks an
        /// index from the hit type and rightSide.
        /// </summary>
        MTexture[] circleTextures = new MTexture[4];
        MTexture circle;
        MTexture circleOutline;
        MTexture baseCircle;
        private bool donInput = true;
        /// <summary>
        /// Flips on every hit, whether don or kat, so consecutive hits alternate between the right
        /// and left textures.
        /// </summary>
        private bool rightSide = true;

        private float spawnTimer;

        /// <summary>
        /// Opacity of the hit flash drawn in Render. It is set to 1 on each hit and falls by 2 per
        /// second in Update, so the flash fades in half a second.
        /// </summary>
        private float alpha;

        private Color color;

        /// <summary>
        /// A value of -1 marks that no beat has been read yet, so the first frame can never count
        /// as crossing a boundary.
        /// </summary>
        private int lastBeatIndex = -1;

        public TaikoDrum(EntityData data, Vector2 offset) : base(data.Position + offset)
        {
            Pattern = data.Attr("pattern", "ddkkdxddkxkkd");
            Bpm = data.Int("bpm", 120);
            int dirIndex = data.Int("direction", 2);
            // Map values 0 to 3 map in enum order, and any other value falls back to Left, the
            // same as the default of 2.
            switch (dirIndex)
            {
                case 0: Direction = Directions.Up; break;
                case 1: Direction = Directions.Down; break;
                case 2: Direction = Directions.Left; break;
                case 3: Direction = Directions.Right; break;
                default: Direction = Directions.Left; break;
            }
            Silent = data.Bool("silent", false);
            // A higher depth than the notes' 10, so spawned notes draw over the drum.
            Depth = 15;
            CurrentPattern = Pattern;

            circleTextures[0] = GFX.Game["objects/taiko/donR"];
            circleTextures[1] = GFX.Game["objects/taiko/donL"];
            circleTextures[2] = GFX.Game["objects/taiko/katR"];
            circleTextures[3] = GFX.Game["objects/taiko/katL"];
            circle = circleTextures[0];

            baseCircle = GFX.Game["objects/taiko/circle"];
            circleOutline = GFX.Game["objects/taiko/circleoutline"];

            spawnTimer = Bpm / 60000f;
            alpha = 0f;
            katHit = new ParticleType
            {
                Color = Calc.HexToColor("50c3e5"),
                Color2 = Calc.HexToColor("4ea9d0"),
                ColorMode = ParticleType.ColorModes.Blink,
                Size = 1f,
                SizeRange = 0f,
                SpeedMin = 60f,
                SpeedMax = 80f,
                LifeMin = 0.4f,
                LifeMax = 0.8f,
                DirectionRange = (float)Math.PI * 2,
                Direction = -(float)Math.PI / 2,
                SpeedMultiplier = 0.2f
            };
            donHit = new ParticleType
            {
                Color = Calc.HexToColor("e55550"),
                Color2 = Calc.HexToColor("d0574e"),
                ColorMode = ParticleType.ColorModes.Blink,
                Size = 1f,
                SizeRange = 0f,
                SpeedMin = 60f,
                SpeedMax = 80f,
                LifeMin = 0.4f,
                LifeMax = 0.8f,
                DirectionRange = (float)Math.PI * 2,
                Direction = -(float)Math.PI / 2,
                SpeedMultiplier = 0.2f
            };
        }

        public override void Update()
        {
            base.Update();
            // The beat counters are private to CassetteBlockManager, so they are read by
            // reflection on every frame. Without a manager in the level the drum does nothing,
            // apart from fading its flash.
            if (Scene is Level level)
            {
                CassetteBlockManager manager = level.Tracker.GetEntity<CassetteBlockManager>();
                if (manager == null) return;

                FieldInfo beatIndexField = typeof(CassetteBlockManager).GetField("beatIndex", BindingFlags.NonPublic | BindingFlags.Instance);
                int beatIndex = (int)beatIndexField.GetValue(manager);

                FieldInfo beatsPerTickField = typeof(CassetteBlockManager).GetField("beatsPerTick", BindingFlags.NonPublic | BindingFlags.Instance);
                FieldInfo ticksPerSwapField = typeof(CassetteBlockManager).GetField("ticksPerSwap", BindingFlags.NonPublic | BindingFlags.Instance);

                int beatsPerTick = (int)beatsPerTickField.GetValue(manager);
                int ticksPerSwap = (int)ticksPerSwapField.GetValue(manager);

                // Integer division. For example, beatsPerTick 4 and ticksPerSwap 2 give 8 / 4 = 2,
                // so the drum hits every second beat.
                int beatsPerSwap = beatsPerTick * ticksPerSwap / 4;


                // Fires once, on the frame beatIndex lands on a multiple of beatsPerSwap after the
                // previous frame was not on one. With beatsPerSwap 2, a change from 3 to 4
                // triggers, while staying at 4 does not. The -1 check is needed because -1 % 2 is
                // -1 in C#, which would otherwise pass as non-boundary.
                if (beatIndex % beatsPerSwap == 0 && lastBeatIndex % beatsPerSwap != 0 && lastBeatIndex != -1)
                {
                    // While the flag is set, the pattern stops and the cassette manager is told to
                    // finish instead.
                    if (!level.Session.GetFlag("wc2_jaunt_thehorrors")) AdvancePattern(CurrentPattern);
                    else manager.Finish();
                }
                lastBeatIndex = beatIndex;
            }
            alpha -= Engine.DeltaTime * 2f;
        }

        public override void Render()
        {
            base.Render();
            // Draw order is base, then tinted flash, then outline, so the outline stays on top of
            // the flash.
            baseCircle.Draw(Position, Vector2.Zero, Color.White);
            circle.Draw(Position, Vector2.Zero, color * alpha);
            circleOutline.Draw(Position);
        }

        /// <summary>
        /// Consumes the first character of pattern, which Update passes as CurrentPattern. For
        /// example, with Pattern "dk", the first call plays d and leaves "k". The next call sees
        /// length 1, resets to "dk" and plays k.
        /// </summary>
        public void AdvancePattern(string pattern)
        {
            if (Scene is Level level)
            {
                if (level.Session.GetFlag("wc2_jaunt_thehorrors")) return;
                CurrentPattern = CurrentPattern.Length == 1 ? Pattern : pattern.Substring(1);
                // Only 'd' and 'k' do anything. Any other character, such as 'x' in the default
                // pattern, is consumed as a silent rest with no note.
                switch (pattern.Substring(0, 1))
                {
                    case "d":
                        if (!Silent) Audio.Play("event:/SnowyFC2025/donhit");
                        level.ParticlesBG.Emit(donHit, 12, new Vector2(Position.X + 12, Position.Y + 12), Vector2.Zero);
                        // Offset by one pixel from the drum. The note's hitbox starts 3 pixels
                        // further in.
                        Scene.Add(new TaikoNote(new Vector2(Position.X + 1, Position.Y + 1), true, Bpm, Direction));
                        color = Calc.HexToColor("ac3232");
                        donInput = true;
                        rightSide = !rightSide;
                        // Don hits use indices 0 and 1 of circleTextures, and kat hits below use 2
                        // and 3.
                        circle = rightSide ? circleTextures[0] : circleTextures[1];
                        alpha = 1f;
                        break;

                    case "k":
                        if (!Silent) Audio.Play("event:/SnowyFC2025/kathit");
                        level.ParticlesBG.Emit(katHit, 12, new Vector2(Position.X + 12, Position.Y + 12), Vector2.Zero);
                        Scene.Add(new TaikoNote(new Vector2(Position.X + 1, Position.Y + 1), false, Bpm, Direction));
                        color = Calc.HexToColor("639bff");
                        donInput = false;
                        rightSide = !rightSide;
                        circle = rightSide ? circleTextures[2] : circleTextures[3];
                        alpha = 1f;
                        break;
                }
                spawnTimer = 60000f / Bpm;
            }
        }
    }

    /// <summary>
    /// A moving note spawned by TaikoDrum. Don notes kill the player on contact, and kat notes
    /// bounce them. Either kind is removed on contact or after three seconds of unfrozen travel.
    /// </summary>
    public class TaikoNote : Entity
    {
        public bool Don;
        private MTexture sprite;
        private MTexture frozenSprite;
        ParticleType katHit;
        ParticleType donHit;
        public TaikoDrum.Directions Direction;
        private float age = 0f;
        private int Bpm;

        public TaikoNote(Vector2 position, bool don, int bpm, TaikoDrum.Directions direction)
        {
            Don = don;
            Bpm = bpm;
            Direction = direction;
            sprite = Don ? GFX.Game["objects/taiko/don"] : GFX.Game["objects/taiko/kat"];
            frozenSprite = Don ? GFX.Game["objects/taiko/dont"] : GFX.Game["objects/taiko/kant"];
            Position = position;
            // A 16 by 16 box offset 3 pixels from the note's top-left corner.
            Collider = new Hitbox(16f, 16f, 3f, 3f);
            Add(new PlayerCollider(OnPlayer));
            Depth = 10;
            // Unlike the drum's full-circle particles, these spread over a half circle centred on
            // straight up.
            katHit = new ParticleType
            {
                Color = Calc.HexToColor("50c3e5"),
                Color2 = Calc.HexToColor("4ea9d0"),
                ColorMode = ParticleType.ColorModes.Blink,
                Size = 1f,
                SizeRange = 0f,
                SpeedMin = 60f,
                SpeedMax = 80f,
                LifeMin = 0.4f,
                LifeMax = 0.8f,
                DirectionRange = (float)Math.PI,
                Direction = -(float)Math.PI / 2,
                SpeedMultiplier = 0.2f
            };
            donHit = new ParticleType
            {
                Color = Calc.HexToColor("e55550"),
                Color2 = Calc.HexToColor("d0574e"),
                ColorMode = ParticleType.ColorModes.Blink,
                Size = 1f,
                SizeRange = 0f,
                SpeedMin = 60f,
                SpeedMax = 80f,
                LifeMin = 0.4f,
                LifeMax = 0.8f,
                DirectionRange = (float)Math.PI,
                Direction = -(float)Math.PI / 2,
                SpeedMultiplier = 0.2f
            };
        }

        public override void Update()
        {
            base.Update();
            if (Scene is not Level level) return;
            if (!level.Session.GetFlag("wc2_jaunt_thehorrors"))
            {
                // Speed equals Bpm in pixels per second. For example, at 120 bpm a note covers 360
                // pixels in its three-second life.
                if (Direction == TaikoDrum.Directions.Left)
                {
                    Position.X -= Engine.DeltaTime * Bpm;
                }
                else if (Direction == TaikoDrum.Directions.Right)
                {
                    Position.X += Engine.DeltaTime * Bpm;
                }
                else if (Direction == TaikoDrum.Directions.Up)
                {
                    Position.Y -= Engine.DeltaTime * Bpm;
                }
                else if (Direction == TaikoDrum.Directions.Down)
                {
                    Position.Y += Engine.DeltaTime * Bpm;
                }
            }
            // Age only advances while unfrozen, so frozen notes stay on screen indefinitely.
            if (!level.Session.GetFlag("wc2_jaunt_thehorrors"))
                age += Engine.DeltaTime;
            if (age > 3f)
            {
                RemoveSelf();
            }
        }

        public override void Render()
        {
            base.Render();
            if (Scene is not Level level) return;
            // Frozen notes swap to their alternate sprite but keep their collider, so they still
            // hit the player.
            if(!level.Session.GetFlag("wc2_jaunt_thehorrors"))
                sprite.Draw(Position, Vector2.One);
            else frozenSprite.Draw(Position, Vector2.One);
        }

        public void OnPlayer(Player player)
        {
            if (Don)
            {
                // The death direction points from the note's top-left corner toward the player's
                // center.
                player.Die((player.Center - Position).SafeNormalize(), false, true);
                DrumHit(true);
            }
            else
            {
                player.Bounce(player.Y);
                DrumHit(false);
            }
        }

        public void DrumHit(bool don)
        {
            if (Scene is Level level)
            {
                // Plays even when the spawning drum is Silent, since the note does not carry that
                // setting.
                Audio.Play(don ? "event:/SnowyFC2025/donhit" : "event:/SnowyFC2025/kathit");
                level.Shake(0.05f);
                Input.Rumble(RumbleStrength.Light, RumbleLength.Short);
                if (don)
                    level.ParticlesBG.Emit(donHit, 12, new Vector2(Position.X + 12, Position.Y + 4), Vector2.Zero);
                else
                    level.ParticlesBG.Emit(katHit, 12, new Vector2(Position.X + 12, Position.Y + 4), Vector2.Zero);
                // Removes the note after the hit, so each note affects the player at most once.
                RemoveSelf();
            }
        }
    }
}
