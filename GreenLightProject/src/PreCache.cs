/*
 * Requests a fixed set of property documents and textures through the shared manager singletons
 * ahead of play, discarding every result. The calls matter only for what those managers keep after
 * a load. Docs covers menus, map data and HUD layouts, and Textures covers sprite images. The two
 * methods share no state and can run in either order. Paths are content names without extensions,
 * with backslashes doubled as C# escapes.
 */
using LorvoTec;

namespace GreenLightProject {
	/// <summary>
	/// Only static methods; nothing here is instantiated.
	/// </summary>
	class PreCache {
		/// <summary>
		/// Requests each property document once, in the listed order.
		/// </summary>
		public static void Docs() {
			// The returned document is ignored; only the request itself matters.
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\AchievementHudLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\LogoHud");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\MainMenu");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\PauseMenu");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\GameData");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\DefaultHiScores");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\ProgressDataInit");
			// Map data comes in DesignN and SurvivalDataN pairs for N from 1 to 5, requested
			// interleaved.
			PropertyDocCache.GetInstance().PropertyDoc("Data\\Design1");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\SurvivalData1");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\Design2");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\SurvivalData2");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\Design3");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\SurvivalData3");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\Design4");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\SurvivalData4");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\Design5");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\SurvivalData5");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\EndScreenLayout");
			// MainMenuLayout and PauseMenuLayout are paths that GameStateMenu and the versus state
			// load when a menu is pushed.
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\MainMenuLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\PauseMenuLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\LobbySingleScreenLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\LobbyMultiScreenLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\GameHudLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\GameHudControlsLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\ScoresHudLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\LicenseHudLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\Default");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\StartScreenLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\Tutorial");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\TutorialHudLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\TutorialScript");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\PerformanceHudLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\Performance");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\GameOverHudLayout");
			// GameVSHudLayout is the HUD that the versus state loads in DoInit, and
			// PauseVSMenuLayout is the menu it pushes on Start.
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\LobbyMultiVSScreenLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\GameVSHudLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\PauseVSMenuLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\GameOverVSHudLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\CustomiseLayout");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\EndTitles");
			PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\EndTitleRetail1");
			
		}
		
		/// <summary>
		/// Requests each texture once by content path, in the listed order, ignoring the returned
		/// texture.
		/// </summary>
		public static void Textures() {
			// Four guest profile images, numbered 1 to 4.
			TextureManager.GetInstance().Texture("Textures\\guest_profile_1");
			TextureManager.GetInstance().Texture("Textures\\guest_profile_2");
			TextureManager.GetInstance().Texture("Textures\\guest_profile_3");
			TextureManager.GetInstance().Texture("Textures\\guest_profile_4");
			TextureManager.GetInstance().Texture("Textures\\achievements");
			TextureManager.GetInstance().Texture("Textures\\panel_base");
			TextureManager.GetInstance().Texture("Textures\\foreground_main_screen");
			TextureManager.GetInstance().Texture("Textures\\black_fade");
			TextureManager.GetInstance().Texture("Textures\\glplogo");
			TextureManager.GetInstance().Texture("Textures\\NoiseMask");
			// Road pieces and traffic light images.
			TextureManager.GetInstance().Texture("Textures\\road_junction");
			TextureManager.GetInstance().Texture("Textures\\road_straight");
			TextureManager.GetInstance().Texture("Textures\\traffic_lights");
			TextureManager.GetInstance().Texture("Textures\\SelectionGen");
			TextureManager.GetInstance().Texture("Textures\\ring");
			TextureManager.GetInstance().Texture("Textures\\destination_swatch");
			TextureManager.GetInstance().Texture("Textures\\glp_main_backdrop_expert");
			TextureManager.GetInstance().Texture("Textures\\cars");
			TextureManager.GetInstance().Texture("Textures\\ambulance");
			TextureManager.GetInstance().Texture("Textures\\sign_queue");
			TextureManager.GetInstance().Texture("Textures\\NoEntry");
			TextureManager.GetInstance().Texture("Textures\\blip");
			TextureManager.GetInstance().Texture("Textures\\hospital");
			// The Selection and CtrlSlot images each come in a set numbered 1 to 4.
			TextureManager.GetInstance().Texture("Textures\\Selection1");
			TextureManager.GetInstance().Texture("Textures\\Selection2");
			TextureManager.GetInstance().Texture("Textures\\Selection3");
			TextureManager.GetInstance().Texture("Textures\\Selection4");
			TextureManager.GetInstance().Texture("Textures\\CtrlSlot1");
			TextureManager.GetInstance().Texture("Textures\\CtrlSlot2");
			TextureManager.GetInstance().Texture("Textures\\CtrlSlot3");
			TextureManager.GetInstance().Texture("Textures\\CtrlSlot4");
			TextureManager.GetInstance().Texture("Textures\\panel_controls");
			TextureManager.GetInstance().Texture("Textures\\foreground_start_screen");
			TextureManager.GetInstance().Texture("Textures\\panel_titles");
			// Controller button images, each with a separate pressed variant.
			TextureManager.GetInstance().Texture("Textures\\xbox_start");
			TextureManager.GetInstance().Texture("Textures\\xbox_start_pressed");
			TextureManager.GetInstance().Texture("Textures\\foreground_main_screen_invert");
			TextureManager.GetInstance().Texture("Textures\\xbox_stick_l_bottom");
			TextureManager.GetInstance().Texture("Textures\\xbox_stick_l_top");
			TextureManager.GetInstance().Texture("Textures\\xbox_button_a");
			TextureManager.GetInstance().Texture("Textures\\xbox_button_a_pressed");
			TextureManager.GetInstance().Texture("Textures\\xbox_button_b");
			TextureManager.GetInstance().Texture("Textures\\xbox_button_b_pressed");
			TextureManager.GetInstance().Texture("Textures\\foreground_customisation");
			// Five map choice images, numbered 01 to 05.
			TextureManager.GetInstance().Texture("Textures\\map_choice_01");
			TextureManager.GetInstance().Texture("Textures\\map_choice_02");
			TextureManager.GetInstance().Texture("Textures\\map_choice_03");
			TextureManager.GetInstance().Texture("Textures\\map_choice_04");
			TextureManager.GetInstance().Texture("Textures\\map_choice_05");
			TextureManager.GetInstance().Texture("Textures\\SignNotInUse");
			TextureManager.GetInstance().Texture("Textures\\new_road_layout");
			TextureManager.GetInstance().Texture("Textures\\Car");
			TextureManager.GetInstance().Texture("Textures\\Amb");
			TextureManager.GetInstance().Texture("Textures\\high_score_highlight");
			// DrawCard in the versus state draws a 16 by 16 part of CarIcon for each exited car.
			TextureManager.GetInstance().Texture("Textures\\CarIcon");
			TextureManager.GetInstance().Texture("Textures\\BonusCar");
			TextureManager.GetInstance().Texture("Textures\\attention");
			TextureManager.GetInstance().Texture("Textures\\OffScreenPointer");
			TextureManager.GetInstance().Texture("Textures\\edge_marker_destinations");
			TextureManager.GetInstance().Texture("Textures\\foreground_pause_screen");
			TextureManager.GetInstance().Texture("Textures\\panel_hints");
			TextureManager.GetInstance().Texture("Textures\\xbox_stick_l");
			TextureManager.GetInstance().Texture("Textures\\panel_hints_big");
			TextureManager.GetInstance().Texture("Textures\\panel_hints_queues");
			TextureManager.GetInstance().Texture("Textures\\panel_hints_streaks");
			TextureManager.GetInstance().Texture("Textures\\panel_hints_ambulance");
			TextureManager.GetInstance().Texture("Textures\\panel_wave_number");
			TextureManager.GetInstance().Texture("Textures\\panel_ambulance_timer");
			TextureManager.GetInstance().Texture("Textures\\death_mask");
			TextureManager.GetInstance().Texture("Textures\\car");
			TextureManager.GetInstance().Texture("Textures\\sign_end");
			TextureManager.GetInstance().Texture("Textures\\multiplier");
			// Shoulder button images, again each with a pressed variant.
			TextureManager.GetInstance().Texture("Textures\\xbox_shoulder_rb");
			TextureManager.GetInstance().Texture("Textures\\xbox_shoulder_rb_pressed");
			TextureManager.GetInstance().Texture("Textures\\xbox_shoulder_lb");
			TextureManager.GetInstance().Texture("Textures\\xbox_shoulder_lb_pressed");
			TextureManager.GetInstance().Texture("Textures\\panel_gradient_600_bevel");
			TextureManager.GetInstance().Texture("Textures\\foreground_coop_screen");
			TextureManager.GetInstance().Texture("Textures\\status_ready");
			TextureManager.GetInstance().Texture("Textures\\status_not_ready");
			TextureManager.GetInstance().Texture("Textures\\xbox_button_y");
			TextureManager.GetInstance().Texture("Textures\\xbox_button_y_pressed");
			TextureManager.GetInstance().Texture("Textures\\panel_gradient_600_bevel_left");
			TextureManager.GetInstance().Texture("Textures\\panel_gradient_600_bevel_right");
			TextureManager.GetInstance().Texture("Textures\\foreground_vs_menu_screen");
			TextureManager.GetInstance().Texture("Textures\\xbox_button_x");
			TextureManager.GetInstance().Texture("Textures\\xbox_button_x_pressed");
			TextureManager.GetInstance().Texture("Textures\\xbox_back");
			TextureManager.GetInstance().Texture("Textures\\xbox_back_pressed");
			TextureManager.GetInstance().Texture("Textures\\LicenseBack");
			TextureManager.GetInstance().Texture("Textures\\arrow_up");
			TextureManager.GetInstance().Texture("Textures\\arrow_down");
			TextureManager.GetInstance().Texture("Textures\\IconReportSimple");
			TextureManager.GetInstance().Texture("Textures\\IconReportAdv");
			// Volume backgrounds and their matching fill images for music and effects.
			TextureManager.GetInstance().Texture("Textures\\music_volume_background");
			TextureManager.GetInstance().Texture("Textures\\effects_volume_background");
			TextureManager.GetInstance().Texture("Textures\\effects_volume");
			TextureManager.GetInstance().Texture("Textures\\music_volume");
			TextureManager.GetInstance().Texture("Textures\\foreground_tutorial");
			TextureManager.GetInstance().Texture("Textures\\parking");
			TextureManager.GetInstance().Texture("Textures\\panel_hints_destinations");
			TextureManager.GetInstance().Texture("Textures\\foreground_gameover");
		}
	}
}
