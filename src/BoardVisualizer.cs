/*
 * Draws and animates the board in 3D with XNA: an orbit camera turned by the right stick and mouse
 * drag, tiles, walls and corners that drop in from above or lift away as BoardVisible changes,
 * tinted player pieces, goal markers, and translucent ghosts of a held wall or player piece.
 * Update moves the camera, eases the ghost pose and advances the per-cell heights that Render's
 * position helpers read. Render passes alpha and tint to the mesh drawer through two fields, so
 * each pass sets them before drawing and clears the tint afterwards.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Melveren
{
	public class BoardVisualizer
	{
		#region Local Constants
		const float PieceSize = 1.0f;
		const float PieceScale = PieceSize / 100.0f;
		/// <summary>
		/// These offsets put the board's middle at the world origin, so tile (0,0) sits at
		/// (-Width/2, y, -Height/2) and board rows run along world Z.
		/// </summary>
		const float CenterOffsetX = -Board.Width * PieceSize * 0.5f;
		const float CenterOffsetY = -Board.Height * PieceSize * 0.5f;
		const float CameraRotSpeed = 40.0f;
		const float CameraTiltSpeed = 40.0f;
		const float CameraRotSpeedMouse = 10.0f;
		const float CameraTiltSpeedMouse = 10.0f;
		const float PieceFloorY = 0.0f;
		const float WallFloorY = 0.0f;
		const float HiddenY = 16.0f;
		
		/// <summary>
		/// One rotation per player, indexed by player number, applied before the goal marker's
		/// placement: each lays the model flat (-90 degrees about X) and turns it about Y by a
		/// different multiple of 90 degrees.
		/// </summary>
		static Matrix[] m_goal_marker_matrix = new Matrix[] {
		    Matrix.CreateRotationX(MathHelper.ToRadians(-90.0f)),
		    Matrix.CreateRotationX(MathHelper.ToRadians(-90.0f)) * Matrix.CreateRotationY(MathHelper.ToRadians(180.0f)),
		    Matrix.CreateRotationX(MathHelper.ToRadians(-90.0f)) * Matrix.CreateRotationY(MathHelper.ToRadians(270.0f)),
		    Matrix.CreateRotationX(MathHelper.ToRadians(-90.0f)) * Matrix.CreateRotationY(MathHelper.ToRadians(90.0f))
		};
		#endregion

		#region Private Data Members
		private Board m_board;
		private Resources m_res;

		private float m_cam_dist = 15;
		private float m_cam_ang_tilt = 45;
		private float m_cam_ang_rot = 0;

		/// <summary>
		/// The eased pose in m_showing_piece_pos and m_showing_piece_ang is shared by the wall
		/// ghost and the player ghost; the piece fields are null when nothing is held.
		/// </summary>
		private WallPiece m_showing_wall;
		private PlayerPiece m_showing_plr;
		private Vector3 m_showing_piece_pos;
		private float m_showing_piece_ang;

		/// <summary>
		/// Phase in radians, kept in [0, 2π), for the pulsing tint of the active player's pieces.
		/// </summary>
		private float m_color_wave_player;
		
		/// <summary>
		/// RenderModelMesh reads these for every mesh; a null tint means a white diffuse color.
		/// </summary>
		private float m_render_alpha;
		private Color? m_render_color;

		/// <summary>
		/// The height of one animated cell and its change per update; DoVisFall adds vel to y
		/// without scaling it by time.
		/// </summary>
		struct VelObj
		{
			public float y, vel;

			public VelObj(float _y)
			{
				y = _y;
				vel = 0;
			}
			
			public VelObj(float _y, float _vel)
			{
				y = _y;
				vel = _vel;
			}
		}
		
		/// <summary>
		/// Heights for tiles, horizontal walls (one extra row), vertical walls (one extra column)
		/// and intersections (both), sized like the board's wall arrays.
		/// </summary>
		VelObj[,] m_vis_tile = new VelObj[Board.Width, Board.Height];
		VelObj[,] m_vis_wall_horiz = new VelObj[Board.Width, Board.Height + 1];
		VelObj[,] m_vis_wall_vert = new VelObj[Board.Width + 1, Board.Height];
		VelObj[,] m_vis_isect = new VelObj[Board.Width + 1, Board.Height + 1];
		#endregion

		#region Public Properties & Fields
		/// <summary>
		/// The camera spins about Y, tilts about X, then moves m_cam_dist units back along -Z, so
		/// it orbits the origin.
		/// </summary>
		public Matrix CameraMatrix
		{
			get {
				return
					Matrix.CreateRotationY(MathHelper.ToRadians(m_cam_ang_rot)) * 
					Matrix.CreateRotationX(MathHelper.ToRadians(m_cam_ang_tilt)) *
					Matrix.CreateTranslation(new Vector3(0, 0, -m_cam_dist));
			}
		}

		public Matrix ProjectionMatrix
		{
			get {
				return Matrix.CreatePerspectiveFieldOfView(
					MathHelper.ToRadians(50),
					m_res.graphics.GraphicsDevice.Viewport.AspectRatio,
					0.1f, 100.0f
				);
			}
		}

		public bool BoardVisible;
		public PlayerIndex? ActivePlayer;
		#endregion

		#region Constructors
		public BoardVisualizer(Board board, Resources res)
		{
			m_board = board;
			m_res = res;
			
			// Every cell starts at HiddenY, so the first updates with BoardVisible set drop the
			// whole board into place; one loop over (Width+1) x (Height+1) fills all four arrays,
			// with guards for the smaller ones.
			for (int y = 0; y <= Board.Height; ++y) {
			    for (int x = 0; x <= Board.Width; ++x) {
			        if (x < Board.Width && y < Board.Height)
			            m_vis_tile[x, y] = new VelObj(HiddenY);
			        if (x < Board.Width)
			            m_vis_wall_horiz[x, y] = new VelObj(HiddenY);
			        if (y < Board.Height)
			            m_vis_wall_vert[x, y] = new VelObj(HiddenY);
			        m_vis_isect[x , y] = new VelObj(HiddenY);
			    }
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Stick X follows the camera's right axis and stick Y its up axis, both flattened onto the
		/// floor by zeroing Y. The result is zero inside a 0.2 dead zone or when the flattened
		/// vector is shorter than 0.1. Result X is world X and result Y is world Z.
		/// </summary>
		public Vector2 GetBoardFloatDirectionFromController(Vector2 ctrl_dir)
		{
			if (ctrl_dir.Length() < 0.2f) {
				return Vector2.Zero;
			};
			
			Matrix inv_cam = Matrix.Invert(CameraMatrix);
			Vector3 dir = inv_cam.Right * ctrl_dir.X + inv_cam.Up * ctrl_dir.Y;
			dir.Y = 0;
			if (dir.LengthSquared() < 0.01f) {
				return Vector2.Zero;
			}
			
			dir.Normalize();
			return new Vector2(dir.X, dir.Z);
		}
		/// <summary>
		/// Each axis snaps to -1, 0 or 1 at 0.2, so diagonals occur: (0.9, 0.44) gives (1, 1),
		/// while (0.98, -0.17) gives (1, 0).
		/// </summary>
		public Point GetBoardDirectionFromController(Vector2 ctrl_dir)
		{
			Vector2 fl_dir = GetBoardFloatDirectionFromController(ctrl_dir);
			Point composed_dir = Point.Zero;
			if (Math.Abs(fl_dir.X) >= 0.2f) {
				composed_dir.X = fl_dir.X >= 0 ? 1 : -1;
			}
			if (Math.Abs(fl_dir.Y) >= 0.2f) {
				composed_dir.Y = fl_dir.Y >= 0 ? 1 : -1;
			}
			return composed_dir;
		}
	
		public void Update(float delta_t)
		{
			if (BoardVisible) {
				Vector2 stick = m_res.controller.RightStick;
				Vector2 mouse = m_res.controller.MouseDragAmount;
				
				if (Math.Abs(stick.X) < 0.2f) {
					stick.X = 0;
				}
				if (Math.Abs(stick.Y) < 0.2f) {
					stick.Y = 0;
				}
			
				// Full stick deflection turns 40 degrees per second; mouse drag is also scaled by
				// delta_t, at 10 per unit.
				this.m_cam_ang_rot += stick.X * delta_t * CameraRotSpeed;
				this.m_cam_ang_tilt += stick.Y * delta_t * CameraTiltSpeed;
				
				this.m_cam_ang_rot += mouse.X * delta_t * CameraRotSpeedMouse;
				this.m_cam_ang_tilt += mouse.Y * delta_t * CameraTiltSpeedMouse;
				
				while (this.m_cam_ang_rot < 0) {
					this.m_cam_ang_rot += 360;
				}
				while (this.m_cam_ang_rot >= 360) {
					this.m_cam_ang_rot -= 360;
				}
				this.m_cam_ang_tilt = MathHelper.Clamp(this.m_cam_ang_tilt, 10, 90);
			}
			
			// Show a ghost of whatever piece currently held
			float showing_new_ang = m_showing_piece_ang;
			Vector3 showing_new_pos = m_showing_piece_pos;
			// Angle counts quarter turns, negated into degrees: Angle 1 gives -90.
			if (m_board.active_edit_piece == null) {
				m_showing_wall = null;
			} else {
				bool is_new = m_showing_wall == null;
				
				m_showing_wall = m_board.active_edit_piece;
				showing_new_ang = -(m_board.active_edit_piece.Angle * 360.0f / 4.0f);
				
				PiecePosition(out showing_new_pos,
					m_showing_wall.Position.X,
					m_showing_wall.Position.Y
				);
				
				// A ghost that has just appeared snaps to its target instead of sliding from a
				// stale pose.
				if (is_new) {
					m_showing_piece_pos = showing_new_pos;
					m_showing_piece_ang = showing_new_ang;
				}
			}
			if (m_board.active_player_piece == null) {
				m_showing_plr = null;
			} else {
				// The player piece is handled after the wall, so if both are held its position
				// target wins, and its angle is forced to 0.
				bool is_new = m_showing_plr == null;
				
				m_showing_plr = m_board.active_player_piece;
				m_showing_piece_ang = showing_new_ang = 0;
				PiecePosition(out showing_new_pos,
					m_board.active_player_piece_position.X,
					m_board.active_player_piece_position.Y
				);
				
				if (is_new) {
					m_showing_piece_pos = showing_new_pos;
				}
			}
			// The ghost eases 15% of the remaining gap per call, not per second; the angle steps
			// by 15% of MathUtil.DegreeDistance and is wrapped back into [0, 360).
			m_showing_piece_pos = Vector3.Lerp(m_showing_piece_pos, showing_new_pos, 0.15f);
			m_showing_piece_ang += MathUtil.DegreeDistance(m_showing_piece_ang, showing_new_ang) * 0.15f;
			m_showing_piece_ang = MathUtil.WrapRange(m_showing_piece_ang, 0, 360);
			
			// Player's active pieces pulse white
			m_color_wave_player = MathUtil.WrapRange(m_color_wave_player + delta_t * 2, 0, MathHelper.Pi * 2.0f);
			
			UpdateVisible(delta_t);
		}

		/// <summary>
		/// Tiles head for visible whenever the board is shown, but walls and intersections do so
		/// only where the board has one. Tiles use the slow acceleration (is_piece false).
		/// </summary>
		void UpdateVisible(float delta_t) {
		    for (int y = 0; y <= Board.Height; ++y) {
		        for (int x = 0; x <= Board.Width; ++x) {
		            if (x < Board.Width && y < Board.Height) {
		                DoVisFall(
		                    x, y, BoardVisible, delta_t,
		                    ref m_vis_tile[x, y], false
		                );
		            }

		            if (x < Board.Width) {
		                bool going_to_visible = BoardVisible && m_board.wall_horiz[x, y];
		                DoVisFall(
		                    x, y, going_to_visible, delta_t,
		                    ref m_vis_wall_horiz[x, y], true
		                );
		            }

		            if (y < Board.Height) {
		                bool going_to_visible = BoardVisible && m_board.wall_vert[x, y];
		                DoVisFall(
		                    x, y, going_to_visible, delta_t,
		                    ref m_vis_wall_vert[x, y], true
		                );
		            }

		            bool isect_visible = BoardVisible && m_board.filled_intersection[x, y];
		            DoVisFall(
		                x, y, isect_visible, delta_t,
		                ref m_vis_isect[x, y], true
		            );
		        }
		    }
		}

		// Return whether we're at rest.
		bool DoVisFall(
		    int x, int y,
		    bool going_to_visible,
		    float delta_t,
		    ref VelObj dst,
		    bool is_piece
		) {
		    // One linear congruential step on (x, y), then k % 128, gives a fixed vel_scale in
		    // [1.00, 2.27] per cell, so cells fall at slightly different rates.
		    uint k = (uint)(x + y * 12 + 1237657);
		    k = k * 1664525 + 1013904223;
		    float vel_scale = 1.0f + (k % 128) * 0.01f;
                
		    // Walls and corners accelerate at 2, tiles at 0.1, times vel_scale. The sign sends y
		    // down toward 0 when going visible and up toward HiddenY otherwise. A wall with scale
		    // 1 at 60 updates per second gains about 0.033 velocity per call.
		    float acceleration = ((is_piece ? 2 : 0.1f) * vel_scale);
		    if (going_to_visible)
		        acceleration = -acceleration;
		    dst.vel += acceleration * delta_t;
		    dst.y += dst.vel;

		    // At either end, y is clamped and velocity zeroed, so a change of direction starts
		    // from rest.
		    if (going_to_visible && dst.y <= 0.0f) {
		        dst.y = 0.0f;
		        dst.vel = 0.0f;
		        return true;
		    } else if (!going_to_visible && dst.y >= HiddenY) {
		        dst.y = HiddenY;
		        dst.vel = 0.0f;
		        return true;
		    }
		    return false;
		}

		public void Render(GraphicsDeviceManager graphics)
		{
			// Draw order: the background without depth, then the opaque board, pieces and goal
			// markers, then blended passes for the goal overlay and the ghosts. Blending stays on
			// until the next Render turns it off here.
			Matrix camera_mtx = this.CameraMatrix;
			Matrix proj_mtx = this.ProjectionMatrix;

			graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
			graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
			graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

			m_render_alpha = 1;
			m_render_color = null;
			
			RenderBackground(graphics.GraphicsDevice, ref proj_mtx);

			// Each tile is drawn at its animated height, which is HiddenY once the board has
			// finished hiding.
			for (int cy = 0; cy < Board.Height; ++cy) {
				for (int cx = 0; cx < Board.Width; ++cx) {
						Vector3 pos;
						TilePosition(out pos, cx, cy);

						Matrix obj_mtx;
						MakeItemMatrix(out obj_mtx, ref pos, 0);
						
						RenderModel(m_res.model_tile, ref camera_mtx, ref proj_mtx, ref obj_mtx);
				}
			}

			for (int cy = 0; cy <= Board.Height; ++cy) {
				for (int cx = 0; cx < Board.Width; ++cx) {
					if (m_board.wall_horiz[cx, cy]) {
						Vector3 pos;
						WallHorizPosition(out pos, cx, cy);

						Matrix obj_mtx;
						MakeItemMatrix(out obj_mtx, ref pos, 90);
						
						RenderModel(m_res.model_wall, ref camera_mtx, ref proj_mtx, ref obj_mtx);
					}
				}
			}

			for (int cy = 0; cy < Board.Height; ++cy) {
				for (int cx = 0; cx <= Board.Width; ++cx) {
					if (m_board.wall_vert[cx, cy]) {
						Vector3 pos;
						WallVertPosition(out pos, cx, cy);

						Matrix obj_mtx;
						MakeItemMatrix(out obj_mtx, ref pos, 0);
						
						RenderModel(m_res.model_wall, ref camera_mtx, ref proj_mtx, ref obj_mtx);
					}
				}
			}

			for (int iy = 0; iy <= Board.Height; ++iy) {
				for (int ix = 0; ix <= Board.Width; ++ix) {
					if (m_board.filled_intersection[ix, iy]) {
						Vector3 pos;
						WallCornerPosition(out pos, ix, iy);

						Matrix obj_mtx;
						MakeItemMatrix(out obj_mtx, ref pos, 0);
						
						RenderModel(m_res.model_wall_corner, ref camera_mtx, ref proj_mtx, ref obj_mtx);
					}
				}
			}

			// Finished pieces are skipped; the others take their player's color, pulsing toward
			// white for the active player.
			for (int i = 0; i < m_board.pieces.Count; ++i) {
				if (!m_board.pieces[i].Finished)
				{
					Point pos = m_board.pieces[i].Position;
					this.m_render_color = GetCurrentPlayerColor(m_board.pieces[i].Player);
					
					Vector3 vpos;
					PiecePosition(out vpos, pos.X, pos.Y);

					Matrix obj_mtx;
					MakeItemMatrix(out obj_mtx, ref vpos, 0);
					
					RenderModel(m_res.model_piece, ref camera_mtx, ref proj_mtx, ref obj_mtx);
					this.m_render_color = null;
				}
			}
			
		    for (int plr = 0; plr < m_board.PlayerCount; ++plr) {
		        Point overlay_corner, normal;
		        int piece_count;

		        PlayerPiece.GetGoalPieces((PlayerIndex)plr, out overlay_corner, out normal, out piece_count);
		        // Moves the marker to the middle of the goal side: with length 10 it lands 5 cells
		        // along the normal.
		        overlay_corner = PointUtil.Add(overlay_corner, PointUtil.Scale(normal, piece_count / 2));

		        Vector3 pos;
		        TilePosition(out pos, overlay_corner.X, overlay_corner.Y);
		        // This pushes the marker 30% further from the board center and mirrors its height,
		        // so it sinks as the tile rises.
		        pos *= 1.3f;
		        pos.Y = -pos.Y;
		        
		        Matrix obj_mtx;
		        MakeItemMatrix(out obj_mtx, ref pos, 0);
		        obj_mtx = m_goal_marker_matrix[plr] * obj_mtx;
		        
        		// Tile height 8 gives Y -10.4 and scale 1 - 10.4/16 = 0.35; a tile at 16 clamps
        		// the scale to 0, so the marker vanishes with the board.
        		obj_mtx = Matrix.CreateScale(MathHelper.Clamp(1 - (Math.Abs(pos.Y) / HiddenY), 0, 1)) * obj_mtx;

		        this.m_render_color = GetCurrentPlayerColor((PlayerIndex)plr);
		        
		        RenderModel(m_res.model_goal_location, ref camera_mtx, ref proj_mtx, ref obj_mtx);
		        this.m_render_color = null;
		    }

			if (ActivePlayer != null) {
				graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
				m_render_alpha = 0.1f;

		        Point overlay_corner, normal;
		        int piece_count;

		        PlayerPiece.GetGoalPieces(ActivePlayer.Value, out overlay_corner, out normal, out piece_count);
				// Each position is taken before stepping along the normal, so all len cells of the
				// goal side, starting at the corner, get the overlay.
				while (piece_count-- > 0) {
					Vector3 pos;
					TilePosition(out pos, overlay_corner.X, overlay_corner.Y);

					Matrix obj_mtx;
					MakeItemMatrix(out obj_mtx, ref pos, 0);
					
					PointUtil.Add(ref overlay_corner, normal);
					
					RenderModel(m_res.model_tile_goal_overlay, ref camera_mtx, ref proj_mtx, ref obj_mtx);
				}
			}
			
			// The ghost is untinted when its current place is valid and tinted red when it is not.
			if (m_showing_wall != null) {
				graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;

				m_render_alpha = 0.8f;
				if (m_showing_wall.CurrentPlaceIsValid) {
					this.m_render_color = null;
				} else {
					this.m_render_color = new Color(255, 0, 0);
				}
				
				RenderWallPiece(m_showing_wall, m_showing_piece_pos, m_showing_piece_ang,
					ref camera_mtx, ref proj_mtx
				);
			}
			
			// There are three layers: the eased ghost at scale 0.011 and half alpha, the piece at
			// its real cell 5% larger, and each destination at alpha 0.3.
			if (m_showing_plr != null) {
				graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;

				m_render_alpha = 0.5f;
				this.m_render_color = null;
				
				Matrix obj_mtx = Matrix.CreateScale(0.011f) * Matrix.CreateTranslation(m_showing_piece_pos);
				RenderModel(m_res.model_piece, ref camera_mtx, ref proj_mtx, ref obj_mtx);
				
				Vector3 piece_pos;
				PiecePosition(out piece_pos,
					m_showing_plr.Position.X,
					m_showing_plr.Position.Y
				);

				MakeItemMatrix(out obj_mtx, ref piece_pos, 0);
				obj_mtx = Matrix.CreateScale(PieceSize * 1.05f) * obj_mtx;

				m_render_alpha = 0.8f;
				RenderModel(m_res.model_piece, ref camera_mtx, ref proj_mtx, ref obj_mtx);

				m_render_alpha = 0.3f;
				foreach (Point dest in m_board.active_player_piece_destinations)
				{
					PiecePosition(out piece_pos, dest.X, dest.Y);

					MakeItemMatrix(out obj_mtx, ref piece_pos, 0);
					RenderModel(m_res.model_piece, ref camera_mtx, ref proj_mtx, ref obj_mtx);
				}
			}
		}
		/// <summary>
		/// Clearing the translation keeps the environment cube centered on the viewer. With depth
		/// off it writes no depth, so the board drawn afterwards is never hidden by it.
		/// </summary>
		void RenderBackground(GraphicsDevice dev, ref Matrix proj_mtx) {
			Matrix camera_mtx = this.CameraMatrix;
			camera_mtx.Translation = Vector3.Zero;

			Matrix obj_mtx = Matrix.Identity;
			m_render_color = null;
			
			dev.RenderState.DepthBufferEnable = false;
			
			RenderModel(m_res.model_env_cube, ref camera_mtx, ref proj_mtx, ref obj_mtx);
			
			dev.RenderState.DepthBufferEnable = true;
		}

		/// <summary>
		/// Parts are placed in piece-local cells, then the whole piece is scaled 1.1, turned by
		/// angle_deg and moved to pos. The half-cell shift of pos aligns local corners with board
		/// corners, so walls at x+0.5 or y+0.5 match WallHorizPosition and WallVertPosition.
		/// </summary>
		void RenderWallPiece(WallPiece piece, Vector3 pos, float angle_deg, ref Matrix camera_mtx, ref Matrix proj_mtx) {
			const float HalfPieceSize = PieceSize * 0.5f;
			pos.X -= HalfPieceSize;
			pos.Y += PieceFloorY;
			pos.Z -= HalfPieceSize;

			Matrix size_mtx = Matrix.CreateScale(PieceScale);
			Matrix trans_mtx = Matrix.CreateScale(1.1f) * Matrix.CreateRotationY(MathHelper.ToRadians(angle_deg)) *
				Matrix.CreateTranslation(pos);
			
			for (int i = 0; i < piece.HorizWallCount; ++i) {
				Point pp = piece.GetOrigHorizWallPos(i);
				Vector3 obj_pos = new Vector3(pp.X * PieceSize + HalfPieceSize, PieceFloorY + WallFloorY, (pp.Y * PieceSize));

				Matrix obj_mtx = size_mtx * Matrix.CreateRotationY(MathHelper.PiOver2) *
					Matrix.CreateTranslation(obj_pos) * trans_mtx;
				
				RenderModel(m_res.model_wall, ref camera_mtx, ref proj_mtx, ref obj_mtx);
			}
			for (int i = 0; i < piece.VertWallCount; ++i) {
				Point pp = piece.GetOrigVertWallPos(i);
				Vector3 obj_pos = new Vector3(pp.X * PieceSize, PieceFloorY + WallFloorY, pp.Y * PieceSize + HalfPieceSize);

				Matrix obj_mtx = size_mtx *
					Matrix.CreateTranslation(obj_pos) * trans_mtx;
				
				RenderModel(m_res.model_wall, ref camera_mtx, ref proj_mtx, ref obj_mtx);
			}
			for (int i = 0; i < piece.IntersectionCount; ++i) {
				Point pp = piece.GetOrigIntersectPos(i);
				Vector3 obj_pos = new Vector3(pp.X * PieceSize, PieceFloorY + WallFloorY, (pp.Y * PieceSize));

				Matrix obj_mtx = size_mtx *
					Matrix.CreateTranslation(obj_pos) * trans_mtx;
				
				RenderModel(m_res.model_wall_corner, ref camera_mtx, ref proj_mtx, ref obj_mtx);
			}
		}
		/// <summary>
		/// The diffuse color multiplies the vertex colors, so white leaves models as built.
		/// </summary>
		void RenderModelMesh(ModelMesh mesh, ref Matrix camera_mtx, ref Matrix proj_mtx, ref Matrix obj_mtx) {
			for (int i = mesh.Effects.Count, j = 0; j < i; ++j) {
				BasicEffect beffect = (BasicEffect)mesh.Effects[j];

				beffect.Projection = proj_mtx;
				beffect.View = camera_mtx;
				beffect.World = obj_mtx;

				beffect.Alpha = this.m_render_alpha;
				
				beffect.VertexColorEnabled = true;
				if (this.m_render_color != null) {
					beffect.DiffuseColor = this.m_render_color.Value.ToVector3();
				} else {
					beffect.DiffuseColor = new Vector3(1, 1, 1);
				}
			}
			
			mesh.Draw();
		}
	
		void RenderModel(Model model, ref Matrix camera_mtx, ref Matrix proj_mtx, ref Matrix obj_mtx) {
			for (int i = model.Meshes.Count, j = 0; j < i; ++j) {
				ModelMesh mesh = model.Meshes[j];

				RenderModelMesh(mesh, ref camera_mtx, ref proj_mtx, ref obj_mtx);
			}
		}


	#region Internal Methods
	/// <summary>
	/// Indices are clamped so callers may pass coordinates one past the tile range:
	/// WallVertPosition at x = Width reads tile (Width-1, y).
	/// </summary>
	float GetClampedY(VelObj[,] arr, int x, int y) {
	    if (x < 0)
	        x = 0;
	    else if (x >= arr.GetLength(0))
	        x = arr.GetLength(0) - 1;
	   
	    if (y < 0)
	        y = 0;
	    else if (y >= arr.GetLength(1))
	        y = arr.GetLength(1) - 1;

	    return arr[x, y].y;
	}

	void TilePosition(out Vector3 dest, int board_x, int board_y) {
	    dest = new Vector3(
	        CenterOffsetX + board_x * PieceSize,
	       GetClampedY(m_vis_tile, board_x, board_y),
	        CenterOffsetY + board_y * PieceSize
	    );
	}
	void PiecePosition(out Vector3 dest, int board_x, int board_y) {
	    TilePosition(out dest, board_x, board_y);
	    dest.Y += PieceFloorY;
	}
	/// <summary>
	/// Wall and corner heights are added on top of the tile's own height.
	/// </summary>
	void WallHorizPosition(out Vector3 dest, int board_x, int board_y) {
	    TilePosition(out dest, board_x, board_y);
	    dest.Z -= 0.5f;
	    dest.Y += WallFloorY + GetClampedY(m_vis_wall_horiz, board_x, board_y);
	}
	void WallVertPosition(out Vector3 dest, int board_x, int board_y) {
	    TilePosition(out dest, board_x, board_y);
	    dest.X -= 0.5f;
	    dest.Y += WallFloorY + GetClampedY(m_vis_wall_vert, board_x, board_y);
	}
	void WallCornerPosition(out Vector3 dest, int board_x, int board_y) {
	    TilePosition(out dest, board_x, board_y);
	    dest.X -= 0.5f;
	    dest.Y += WallFloorY + GetClampedY(m_vis_isect, board_x, board_y);
	    dest.Z -= 0.5f;
	}

	/// <summary>
	/// PieceScale is 0.01, so 100 model units span one cell.
	/// </summary>
	void MakeItemMatrix(out Matrix dest, ref Vector3 pos, float y_rot_deg) {
		Matrix a;
		
		if (y_rot_deg != 0) {
			a = Matrix.CreateRotationY(MathHelper.ToRadians(y_rot_deg)) * Matrix.CreateScale(PieceScale);
		}
		else {
			Matrix.CreateScale(PieceScale, out a);
		}
		
		Matrix pos_mtx;
		Matrix.CreateTranslation(ref pos, out pos_mtx);
		
		Matrix.Multiply(ref a, ref pos_mtx, out dest);
	}
	
	public static Color GetPlayerColor(PlayerIndex plr) {
		switch (plr) {
		case PlayerIndex.One:   return Color.Red;
		case PlayerIndex.Two:   return Color.Cyan;
		case PlayerIndex.Three: return Color.Yellow;
		case PlayerIndex.Four:  return Color.LimeGreen;
		}
		return Color.Red;
	}
	/// <summary>
	/// A white_factor of 0 keeps the player color and 1 gives white.
	/// </summary>
	public static Color GetPlayerColor(PlayerIndex plr, float white_factor) {
		Color playerColor = GetPlayerColor(plr);
		Vector3 waveColor = Vector3.Lerp(playerColor.ToVector3(), new Vector3(1, 1, 1), white_factor);
		return new Color(waveColor);
	}
	/// <summary>
	/// The factor 1 - |sin(phase)| runs from 0 to 1 with a period of π/2 seconds, about 1.57,
	/// because the phase gains 2 per second; it is capped at 40% white.
	/// </summary>
	Color GetCurrentPlayerColor(PlayerIndex plr) {
		if (ActivePlayer != null && ActivePlayer.Value == plr) {
			float factor = 1.0f - Math.Abs((float)Math.Sin(m_color_wave_player));
			return GetPlayerColor(plr, factor * 0.4f);
		} else {
			return GetPlayerColor(plr);
		}
	}
	#endregion
	#endregion
	}
}
