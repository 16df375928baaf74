using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cylinder
{
	/// <summary>
	/// Static hub for shared audio, per-player viewports and cameras, effects, gem instancing,
	/// scenery and the particle emitter pool. The Init methods must run before any draw or update
	/// that reads the effects they create.
	/// </summary>
	public static class AssetManager
	{
		// Effects by what they are played for, as indices into soundEffects.
		public enum SFX : int
		{
			COMBO = (int)Definitions.SOUND_SMALL_EX,
			COMBOBEAM = (int)Definitions.SOUND_LASER_EX,
			SILVERMATCH = (int)Definitions.SOUND_SUCK,
			SILVERAPPEAR = (int)Definitions.SOUND_RISE,
			SWAP = (int)Definitions.SOUND_SPIN,
			LEVELCLEARED = (int)Definitions.SOUND_WIN,
			GAMEOVER = (int)Definitions.SOUND_LOSE
		}

		// Effects of the menu buttons.
		public static class SND
		{
			public const uint SELECT = Definitions.SOUND_CLICK;
			public const uint BACK = Definitions.SOUND_UNCLICK;
		}

		// The game types a board plays, as GameState passes them.
		public enum StateOfGame : int
		{
			ONE_PLAYER = Mode.GAME_ENDLESS,
			SPEED = Mode.GAME_MULTIPLAYER,
			STRATEGY = Mode.GAME_PUZZLE,
			RELAX = Mode.GAME_RELAX
		}

		// To handle multiple sound instances
		private static int soundChannel = 0;

		// Sound effects:
		public static SoundEffect[] soundEffects = new SoundEffect[10];

		// If sounds are played using the SoundEffect.Play() method,
		// then there is a problematic lag when it tries to load
		// sounds the first time. To get past this, the sounds are preloaded
		// into the current soundChannel.
		public static SoundEffectInstance[] soundInstances =
			new SoundEffectInstance[6 * 2];

		// Current song loaded or preloaded.
		public static int currentSongNumber = 0;

		public static Song currentSong;

		// Defaults for viewports and fields on view.
		public static Viewport defaultViewport;

		// Separate view for each player. Note that the maximum will allow
		// for 4 player mode, but the AllocateScreens function will need to
		// be adjusted for multiple layouts.
		public static Viewport[] playerViewports = new Viewport[4];

		// Settings for individual view ports and the FOV of the player
		// view frustums.
		public static int[] ScreenWidth = new int[4];

		public static int[] ScreenHeight = new int[4];
		public static int activePlayers = 1;
		public static int currentGamePlayers = 1;

		// Texture settings:
		public static Texture2D uiTexture;

		// For UI textures:
		public static BasicEffect UIelementsEffect;

		// For textures on the world textures.
		public static BasicEffect worldEffect;

		// Specific particle textures.
		public static Texture2D ringTexture;
		public static Texture2D beamTexture;
		public static Texture2D selectorTexture;
		public static Texture2D hiLightTexture;

		// Special effects effect.
		public static BasicEffect specialEffect;

		// Level Controls
		// Index of current level.
		private static int currentLevelLoaded = -1;

		// Model Descriptions:
		// Gem levels. A total of 13.
		public static Model[] gemModels = new Model[13];

		// Floor model
		public static Model floor;

		// Background scenery:
		public static Model background;

		public static Model skybox;

		// Vector variables:
		private static Vector3[] bgPositions = new Vector3[6];

		// Camera noise or shake for each player.
		private static Vector3[] cameraNoise = new Vector3[4];

		// Individual FOV:
		private static float[] fieldOfView = new float[4];
		private static float[] rotateTimer = new float[4];
		private static float[] rotateTime = new float[4];
		private static bool[] bReturnRotate = new bool[4];
		private static Vector3[] rotate = new Vector3[4];
		private static Vector3[] rotation = new Vector3[4];
		private static Vector3[] bgPos = new Vector3[4];
		private static Vector3[] bgDir = new Vector3[4];

		// Destination for each view:
		private static Vector3[] bgDest = new Vector3[4];

		// Destination point in the level for each view:
		private static int[] currentPoint = new int[4];
		private static float[] speed = new float[4];

		// Each emitter. More than necessary:
		private static List<Emitter> particleEmitters;

		// Max emitters:
		private static int maxEmitters;

		// Objects available to draw:
		public static int[] drawableCount = new int[13];

		// Model matrix of each object. Must store this way
		// to pass into instance renderer. Two sets of matrices:
		// one for the top and one for the reflection.
		public struct InstanceMatrices
		{
			public Matrix[] instances;
		};

		public static InstanceMatrices[] gemInstances = new InstanceMatrices[13];
		public static InstanceMatrices[] gemReflectedInstances = new InstanceMatrices[13];

		// Settings for hardware acceleration.
		private static VertexDeclaration instanceVertexDeclaration = new VertexDeclaration
		(
			new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 0),
			new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 1),
			new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 2),
			new VertexElement(48, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 3)
		);

		private static DynamicVertexBuffer gemInstanceVertexBuffer = null;

		private static VertexBuffer dummyBuffer = null;

		public static void playSound(uint which)
		{
			if (GlobalVariables.GetSound())
			{
				if (soundInstances[soundChannel] != null)
					soundInstances[soundChannel].Dispose();
				soundInstances[soundChannel] = soundEffects[which].CreateInstance();

				if (which == 9)
				{
					// Effect 9 is played at three times the music volume, capped at 1.
					soundInstances[soundChannel].Volume = MathHelper.Clamp((MediaPlayer.Volume) * 3.0f, 0.0f, 1.0f); ;
				}
				else
				{
					soundInstances[soundChannel].Volume = MediaPlayer.Volume * 1.0f;
				}

				soundInstances[soundChannel].Play();
				// The 12 slots form a ring, and the oldest instance slot is reused after wrapping.
				soundChannel++;

				if (soundChannel >= soundInstances.Length)
					soundChannel = 0;
			}
		}

		public static void loadNextSong(ContentManager Content)
		{
			// Cycles through four songs, so 3 goes to 0.
			currentSongNumber = (currentSongNumber + 1) % 4;
			// Song asset names are 1-based, so number 0 loads "Music/Song1".
			currentSong = Content.Load<Song>("Music/Song" + (currentSongNumber + 1));
			GlobalVariables.SetMusic(true);
			playMusic();
		}

		public static void loadPreviousSong(ContentManager Content)
		{
			// Adding 4 before the modulo keeps the result non-negative, so 0 goes back to 3.
			currentSongNumber = (currentSongNumber + 4 - 1) % 4;
			currentSong = Content.Load<Song>("Music/Song" + (currentSongNumber + 1));
			GlobalVariables.SetMusic(true);
			playMusic();
		}

		public static void randomizeSong(ContentManager Content)
		{
			Random r = new Random();
			currentSongNumber = r.Next(4);
			currentSong = Content.Load<Song>("Music/Song" + (currentSongNumber + 1));
			GlobalVariables.SetMusic(true);
			playMusic();
		}

		public static void playMusic()
		{
			// With music off, this pauses playback rather than stopping it, so resumeMusic can
			// continue the song.
			if (GlobalVariables.GetMusic())
			{
				MediaPlayer.Volume = 1.0f;
				MediaPlayer.Play(currentSong);
			}
			else
			{
				MediaPlayer.Pause();
			}
		}

		public static void resumeMusic()
		{
			MediaPlayer.Resume();
		}

		public static void SetSoundVolume(float fVolume)
		{
			return;
		}

		public static void SetMusicVolume(float fVolume)
		{
			return;
		}

		public static void ResetViewports(int NumberOfPlayers)
		{
			for (int i = 0; i < NumberOfPlayers; i++)
			{
				playerViewports[i] = defaultViewport;

				ScreenWidth[i] = defaultViewport.Width;
				// Viewports are split side by side into equal widths. For example, 1280 wide with
				// 2 players gives 640 each, at X 0 and 640. Only the first NumberOfPlayers entries
				// are reset.
				playerViewports[i].Width = (int)(ScreenWidth[i] / (float)(NumberOfPlayers - 0));
				playerViewports[i].X = playerViewports[i].Width * i;
				ScreenWidth[i] = playerViewports[i].Width;
				ScreenHeight[i] = playerViewports[i].Height;
			}
		}

		public static void InitScreenDimensions(Viewport viewport)
		{
			defaultViewport = viewport;

			for (int i = 0; i < 4; i++)
			{
				// The default field of view is 45 degrees for every view.
				fieldOfView[i] = (float)Math.PI / 4.0f;

				playerViewports[i] = defaultViewport;

				ScreenWidth[i] = playerViewports[i].Width;
				ScreenHeight[i] = playerViewports[i].Height;
			}
		}

		// Each of the four players has a separate viewpoint and
		// skewed perspective.
		public static Matrix GetCurrentLookAt(int player, float distanceMultiplier)
		{
			// The camera sits behind bgPos along the rotated view axis. The yaw gets an extra Pi
			// so the offset points away from the look target. For example, distanceMultiplier 4
			// puts the camera 32 units from bgPos.
			Vector3 position = bgPos[player]
				- Vector3.Transform(new Vector3(0, 0, 8.0f * -distanceMultiplier),
					Quaternion.CreateFromYawPitchRoll(
					rotate[player].Y + (float)Math.PI + cameraNoise[player].X,
					rotate[player].X + cameraNoise[player].Y,
					rotate[player].Z + cameraNoise[player].Z));

			return Matrix.CreateLookAt(position, bgPos[player], Vector3.Up);
		}

		// Re-update the projection for the user interface after the
		// screen dimensions change.
		public static void UpdateUIToFullScreen()
		{
			// The negative height range pairs with the flipped UI view, so positive y runs down
			// the screen.
			UIelementsEffect.Projection = Matrix.CreateOrthographicOffCenter(0, defaultViewport.Width,
					-defaultViewport.Height, 0, -1, 1);
		}

		/// <summary>
		/// Ran separately for each viewport. Updating the view points.
		/// </summary>
		/// <param name="player">Which view 0 - 3</param>
		public static void UpdateEffects(int player, float totalTime)
		{
			cameraNoise[player] = SmoothRandom.GetVector3(0.15f, totalTime);
			// noise - noise/2 leaves half the noise, and the 0.2 factor scales it to a tenth of
			// the raw SmoothRandom value. This keeps the shake small.
			cameraNoise[player] = (cameraNoise[player] - (cameraNoise[player] / 2.0f)) * 0.2f;

			// Mode 5 pulls the camera further back as players are added. With 2 active players the
			// multiplier is 4.5, so the camera sits 36 units away; in other modes it is 4, so 32
			// units.
			Matrix viewMatrix = GetCurrentLookAt(player, StateManager.GetMode() == 5 ? 4.0f + (float)activePlayers / 4.0f : 4.0f);

			specialEffect.View = viewMatrix;
			worldEffect.View = viewMatrix;

			specialEffect.Projection = Matrix.CreatePerspectiveFieldOfView(
				fieldOfView[player],
				(float)playerViewports[player].Width / (float)playerViewports[player].Height,
				0.3f, 1000.0f);

			worldEffect.Projection = Matrix.CreatePerspectiveFieldOfView(
				fieldOfView[player],
				(float)playerViewports[player].Width / (float)playerViewports[player].Height,
				0.3f, 1000.0f);

			UIelementsEffect.Projection = Matrix.CreateOrthographicOffCenter(0, playerViewports[player].Width,
					-playerViewports[player].Height, 0, -1, 1);
		}

		/// <summary>
		/// A basic efffect for special 3D effects like particles.
		/// </summary>
		public static void InitSpecialEffect(GraphicsDevice GraphicsDevice)
		{
			specialEffect = new BasicEffect(GraphicsDevice);
			specialEffect.DiffuseColor = new Vector3(1, 1, 1);
			specialEffect.LightingEnabled = false;
			specialEffect.VertexColorEnabled = true;
			specialEffect.World = Matrix.Identity;
			specialEffect.TextureEnabled = true;
		}

		/// <summary>
		/// Initializes the model rendering effects
		/// </summary>
		public static void InitWorldEffect(GraphicsDevice GraphicsDevice)
		{
			// Dummy VertexBuffer which is used to trick XNA into drawing the right thing.
			dummyBuffer = new VertexBuffer
			(GraphicsDevice, instanceVertexDeclaration, 1, BufferUsage.None);

			worldEffect = new BasicEffect(GraphicsDevice);
			worldEffect.DiffuseColor = new Vector3(1, 1, 1);
			worldEffect.LightingEnabled = false;
			worldEffect.VertexColorEnabled = false;
			worldEffect.World = Matrix.Identity;
			worldEffect.TextureEnabled = true;
		}

		public static void InitUIAssets(GraphicsDevice GraphicsDevice)
		{
			UIelementsEffect = new BasicEffect(GraphicsDevice);
			UIelementsEffect.DiffuseColor = new Vector3(1, 1, 1);
			UIelementsEffect.LightingEnabled = false;
			UIelementsEffect.VertexColorEnabled = true;
			// Looking down +Z with Down as up flips Y, which puts the UI origin at the top-left
			// and makes y grow downward.
			UIelementsEffect.View = Matrix.CreateLookAt(Vector3.Zero, Vector3.Backward, Vector3.Down);
			UIelementsEffect.Projection = Matrix.CreateOrthographicOffCenter(0, defaultViewport.Width,
				-defaultViewport.Height, 0, -1, 1);
			UIelementsEffect.World = Matrix.Identity;
			UIelementsEffect.TextureEnabled = true;
			UIelementsEffect.Texture = uiTexture;
		}

		public static int GetCurrentLevelLoaded()
		{
			return currentLevelLoaded;
		}

		// Load the gem assets depending on the current level.
		// This will handle the correct assets for that level.
		public static void loadBackground(int level)
		{
			// Nothing to do if this level is already loaded.
			if (currentLevelLoaded == level)
				return;

			// Offset position:
			bgPositions[0] = new Vector3(-220, 8, 110);
			bgPositions[1] = new Vector3(0, 8, 110);
			bgPositions[2] = new Vector3(220, 8, 110);
			bgPositions[3] = new Vector3(220, 8, -110);
			bgPositions[4] = new Vector3(0, 8, -110);
			bgPositions[5] = new Vector3(-220, 8, -110);

			for (int i = 0; i < 4; i++)
			{
				rotate[i] = Vector3.Zero;
				rotation[i] = Vector3.Zero;

				// Each view starts on its own point, from 0 to 3.
				currentPoint[i] = i;

				bReturnRotate[i] = false;

				bgPos[i] = GetBackgroundPosition(i, currentPoint[i]);
				bgDir[i] = Vector3.Zero;
				bgDest[i] = Vector3.Zero;
				speed[i] = 0;
				rotateTimer[i] = 0;
			}

			currentLevelLoaded = level;
		}

		public static float GetGemWidth()
		{
			return 1.95f;
		}

		public static float GetGemHeight()
		{
			return 2.0f;
		}

		public static float GetHalfGemHeight()
		{
			return 1.0f;
		}

		public static float GetGemDepth()
		{
			return 0.25f;
		}

		public static void InitGemInstances()
		{
			// i is the type:
			for (int i = 0; i < 13; i++)
			{
				// drawableCount must hold each type's instance count before this call, because it
				// sizes both arrays. It is then zeroed, so callers can use it as a fill index
				// while writing matrices.
				gemInstances[i].instances = new Matrix[drawableCount[i]];
				gemReflectedInstances[i].instances = new Matrix[drawableCount[i]];
				drawableCount[i] = 0;
			}
		}

		public static void DrawModelHardwareInstancing(GraphicsDevice GraphicsDevice, Model model, Matrix[] instances)
		{
			// Nothing is drawn for an empty set, and no buffer is created.
			if (instances.Length == 0)
				return;

			// If we have more instances than room in our vertex buffer, grow it to the neccessary size.
			if ((gemInstanceVertexBuffer == null) ||
				(instances.Length > gemInstanceVertexBuffer.VertexCount))
			{
				if (gemInstanceVertexBuffer != null)
					gemInstanceVertexBuffer.Dispose();

				gemInstanceVertexBuffer = new DynamicVertexBuffer(GraphicsDevice, instanceVertexDeclaration,
						  instances.Length, BufferUsage.WriteOnly);
			}

			// Set the dummy buffer.
			GraphicsDevice.SetVertexBuffer(dummyBuffer);

			// Transfer the latest instance data to the vertex buffer.
			gemInstanceVertexBuffer.SetData(instances, 0, instances.Length, SetDataOptions.Discard);

			// Loop over all the meshes in the model.
			foreach (ModelMesh mesh in model.Meshes)
			{
				// Loop over all the parts of each mesh.
				foreach (ModelMeshPart meshPart in mesh.MeshParts)
				{
					// Tell the GPU to read from both the model vertex buffer plus our instancing vertex buffer.
					GraphicsDevice.SetVertexBuffers(
						new VertexBufferBinding(meshPart.VertexBuffer, meshPart.VertexOffset, 0),
						new VertexBufferBinding(gemInstanceVertexBuffer, 0, 1)
						);

					GraphicsDevice.Indices = meshPart.IndexBuffer;

					// Set up the instance rendering effect.
					Effect effect = meshPart.Effect;
					// The model's effect must provide the "HardwareInstancing" technique and the
					// AmbientLight, World, View and Projection parameters, or these lookups fail.
					effect.CurrentTechnique = effect.Techniques["HardwareInstancing"];
					effect.Parameters["AmbientLight"].SetValue(new Vector3(1.0f, 1.0f, 1.0f));
					effect.Parameters["World"].SetValue(worldEffect.World);
					effect.Parameters["View"].SetValue(worldEffect.View);
					effect.Parameters["Projection"].SetValue(worldEffect.Projection);


					// Draw all the instance copies in a single call.
					foreach (EffectPass pass in effect.CurrentTechnique.Passes)
					{
						pass.Apply();

						GraphicsDevice.DrawInstancedPrimitives(PrimitiveType.TriangleList, 0, 0,
										 meshPart.NumVertices, meshPart.StartIndex,
										 meshPart.PrimitiveCount, instances.Length);
					}
				}
			}
		}

		public static float GetRotateY(int player)
		{
			return rotate[player].Y;
		}

		public static void SetRotateY(int player, float angle)
		{
			rotate[player].Y = angle;

			// Keeps the yaw within 0 to 2Pi after a single step over either bound.
			if (rotate[player].Y > Math.PI * 2)
				rotate[player].Y -= MathHelper.TwoPi;
			else if (rotate[player].Y < 0)
				rotate[player].Y += MathHelper.TwoPi;
		}

		public static void drawSkyBox(int player)
		{
			// Draw the background model.
			foreach (ModelMesh mesh in skybox.Meshes)
			{
				// Assign the effects.
				foreach (BasicEffect effect in mesh.Effects)
				{
					effect.DiffuseColor = new Vector3(1, 1, 1);

					// The skybox is viewed from the origin with only the camera rotation, so it
					// turns with the view but never shifts with position.
					effect.View = Matrix.CreateLookAt(
						Vector3.Zero,

						Vector3.Transform(Vector3.Forward, Quaternion.CreateFromYawPitchRoll(
								rotate[player].Y + (float)Math.PI + cameraNoise[player].X,
								rotate[player].X + cameraNoise[player].Y,
								rotate[player].Z + cameraNoise[player].Z)),
					Vector3.Up);

					effect.Projection = worldEffect.Projection;
				}

				mesh.Draw();
			}
		}

		// Some helper functions to determine what the next backgrounds or several
		// points are for the physics engine to use when changes occur.
		public static int GetPreviousBackgroundPoint(int player)
		{
			// Index 0 wraps back to the last point, 5.
			if (currentPoint[player] - 1 < 0)
				return (bgPositions.Length - 1);
			else
				return currentPoint[player] - 1;
		}

		public static int GetNextBackgroundPoint(int player)
		{
			// The last point, 5, wraps to 0.
			return (currentPoint[player] + 1) % bgPositions.Length;
		}

		public static int GetCurrentBackgroundPoint(int player)
		{
			return currentPoint[player];
		}

		public static float GetSpeed(int player)
		{
			return speed[player];
		}

		// Smooth rotations between the points of the background.
		public static bool updateBackground(int player, GameTime gameTime)
		{
			// Do not update anything if we are not moving.
			if (speed[player] == 0)
				return false;

			// bgDir is not normalized, but speed is inputSpeed / its length, so the step covers
			// inputSpeed units per second.
			Vector3 movement = bgDir[player] * speed[player] * (float)gameTime.ElapsedGameTime.TotalSeconds;
			bgPos[player] += movement;

			// Compare to see if we are close.
			Vector3 diff = (bgDest[player] - bgPos[player]);

			// The position snaps onto the target once the remaining distance is less than one
			// step, so the camera never overshoots.
			if (diff.Length() < movement.Length())
			{
				// Snap to position to prevent overruns.
				movement = GetBackgroundPosition(player, currentPoint[player] % 6);
				bgPos[player] = movement;
				speed[player] = 0;
				rotate[player].X = 0;

				rotateTimer[player] = 0;
			}

			// The pitch tilts out during the first half of the trip and back during the second
			// half. Yaw only turns in the first half.
			if (rotateTimer[player] > 0 && !bReturnRotate[player])
			{
				rotate[player].Y += (rotation[player].Y / rotateTime[player]) * (float)gameTime.ElapsedGameTime.TotalSeconds;
				rotate[player].X += (rotation[player].X / rotateTime[player]) * (float)gameTime.ElapsedGameTime.TotalSeconds;

				rotate[player].X = MathHelper.WrapAngle(rotate[player].X);
				rotate[player].Y = MathHelper.WrapAngle(rotate[player].Y);

				rotateTimer[player] -= (float)gameTime.ElapsedGameTime.TotalSeconds;
			}

			// Decelerate the rotation
			if (rotateTimer[player] > 0 && bReturnRotate[player])
			{
				rotate[player].X -= (rotation[player].X / rotateTime[player]) * (float)gameTime.ElapsedGameTime.TotalSeconds;

				rotate[player].X = MathHelper.WrapAngle(rotate[player].X);

				rotateTimer[player] -= (float)gameTime.ElapsedGameTime.TotalSeconds;
			}

			// Start the deceleration:
			if (rotateTimer[player] <= 0 && !bReturnRotate[player])
			{
				// The timer is restarted for the return half, which lasts as long as the outgoing
				// half.
				bReturnRotate[player] = true;
				rotateTimer[player] = rotateTime[player];
			}

			// Make sure you end where you started.
			if (rotateTimer[player] <= 0 && bReturnRotate[player])
			{
				// Pitch is forced back to 0 so rounding during the return leaves no tilt.
				rotate[player].X = 0;
			}

			return true;
		}

		// Floor shader.
		public static void drawFloor()
		{
			foreach (ModelMesh mesh in floor.Meshes)
			{
				// Assign the effects.
				foreach (BasicEffect effect in mesh.Effects)
				{
					effect.DiffuseColor = new Vector3(1, 1, 1);
					effect.World = Matrix.Identity;
					effect.View = worldEffect.View;
					effect.Projection = worldEffect.Projection;
				}

				mesh.Draw();
			}
		}

		public static void drawBackground(bool drawReflection)
		{
			// Flip for the ground reflections...
			if (!drawReflection)
			{
				foreach (ModelMesh mesh in background.Meshes)
				{
					// Assign the effects.
					foreach (BasicEffect effect in mesh.Effects)
					{
						effect.DiffuseColor = new Vector3(1, 1, 1);

						effect.World = Matrix.Identity;
						effect.View = worldEffect.View;
						effect.Projection = worldEffect.Projection;
					}

					mesh.Draw();
				}
			}
			else
			{
				foreach (ModelMesh mesh in background.Meshes)
				{
					// Assign the effects.
					foreach (BasicEffect effect in mesh.Effects)
					{
						effect.DiffuseColor = new Vector3(1, 1, 1);
						// A Y scale of -1 mirrors the scenery below the floor to form the
						// reflection.
						effect.World = Matrix.CreateScale(new Vector3(1, -1, 1));
						effect.View = worldEffect.View;
						effect.Projection = worldEffect.Projection;
					}

					mesh.Draw();
				}
			}
		}

		public static void SetDestination(int player, int levelPoint, float inputSpeed)
		{
			// Move other players to the same point.
			currentPoint[player] = levelPoint;

			for (int i = 0; i < 4; i++)
			{
				// Players fill consecutive points after the chosen one. For example, with
				// levelPoint 5 and player 0, players 1, 2 and 3 take points 0, 1 and 2.
				currentPoint[(player + i) % 4] = (levelPoint + i) % 6;
			}

			for (int i = 0; i < 4; i++)
				if (i != player)
					bgPos[i] = GetBackgroundPosition(i, currentPoint[i]);

			bgDest[player] = GetBackgroundPosition(player, levelPoint);
			bgDir[player] = bgDest[player] - bgPos[player];

			float mag = bgDir[player].Length();

			// The target must differ from the current position. A length of 0 would give infinite
			// speed and a NaN direction.
			speed[player] = inputSpeed / mag;

			// The trip takes mag / inputSpeed seconds, and each rotation half lasts half of that.
			// For example, 220 units at 110 per second is a 2 s trip with 1 s halves.
			rotateTimer[player] = rotateTime[player] = ((mag / inputSpeed) / 2);

			// Draw a vector from the current point to the target point:
			Vector3 vec = new Vector3(bgDir[player].X, 0, bgDir[player].Z);
			Vector3 normVec = Vector3.Normalize(vec);

			// Compare to the current direction:
			Vector3 matchVec = Vector3.Transform(new Vector3(0, 0, 1), Matrix.CreateRotationY(rotate[player].Y));

			// Acos gives only the unsigned angle between the headings, from 0 to Pi.
			rotation[player].Y = (float)Math.Acos(Vector3.Dot(normVec, matchVec));

			// The Y component of the cross product decides the turn direction, so the sign can be
			// restored.
			float sign = normVec.X * matchVec.Z - normVec.Z * matchVec.X;

			if (sign < 0)
			{
				rotation[player].Y = -rotation[player].Y;
			}

			// Rotational turn for X direction.
			vec.X = 0;
			vec.Y = bgDir[player].Y;

			// The horizontal reach for the pitch is the absolute difference of X and Z, so it is
			// never negative.
			if (bgDir[player].X > bgDir[player].Z)
			{
				vec.Z = bgDir[player].X - bgDir[player].Z;
			}
			else
			{
				vec.Z = bgDir[player].Z - bgDir[player].X;
			}

			normVec = Vector3.Normalize(vec);

			// Compare to the current direction:
			matchVec = Vector3.Transform(new Vector3(0, 0, 1), Matrix.CreateRotationX(rotate[player].X));

			rotation[player].X = (float)Math.Acos(Vector3.Dot(normVec, matchVec));

			// The X component of the cross product gives the pitch direction.
			sign = normVec.Y * matchVec.Z - normVec.Z * matchVec.Y;

			if (sign < 0)
			{
				rotation[player].X = -rotation[player].X;
			}

			// Each new destination starts in the outgoing rotation phase.
			bReturnRotate[player] = false;
		}

		// Get the background position at the player's current point.
		public static Vector3 GetBackgroundPosition(int player)
		{
			return GetBackgroundPosition(player, currentPoint[player]);
		}

		// Get the background position of a point on the shared path.
		public static Vector3 GetBackgroundPosition(int player, int pos)
		{
			return bgPositions[pos];
		}

		#region Particles

		public static void LoadParticles(int MaxCount)
		{
			maxEmitters = MaxCount;
			// The pool is filled up front to a fixed size, and emitters are reused by toggling
			// their life flag.
			particleEmitters = new List<Emitter>(maxEmitters);

			for (int i = 0; i < maxEmitters; i++)
			{
				particleEmitters.Add(new Emitter());
			}
		}

		public static bool AddEmitter(Vector3 Position, Vector3 range, Vector3 direction, float fallRate, float angle,
		  float speed, float speedVariable, float addRate, float lifeTime, int max, float[] scaleFactors, Texture2D texture, bool oneTime)
		{
			return false;
		}

		public static void KillEmitters()
		{
			for (int i = 0; i < maxEmitters; i++)
			{
				// Only live emitters are switched off, and the pool keeps its size.
				if (particleEmitters.ElementAt(i).GetLife())
					particleEmitters.ElementAt(i).SetLife(false);
			}
		}

		public static void UpdateParticles(GameTime gameTime)
		{
			for (int i = 0; i < maxEmitters; i++)
			{
				if (particleEmitters.ElementAt(i).GetLife())
					particleEmitters.ElementAt(i).Update(gameTime.ElapsedGameTime.TotalSeconds);
			}
		}

		public static void DrawParticles(GraphicsDevice GraphicsDevice)
		{
			for (int i = 0; i < maxEmitters; i++)
			{
				// Every emitter in the pool gets its Draw call, whether live or not.
				particleEmitters.ElementAt(i).Draw(GraphicsDevice, AssetManager.specialEffect);
			}
		}

		#endregion
	}
}
