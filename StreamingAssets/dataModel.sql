-- The game's data model: every table the code reads, with the plainest rows each job needs.
-- The build turns this file into dataModel.db (sqlite3 dataModel.db < dataModel.sql).

CREATE TABLE CONFIG (KEY TEXT PRIMARY KEY, VALUE TEXT);
INSERT INTO CONFIG VALUES ('VERSION', '1');
INSERT INTO CONFIG VALUES ('ASSET_URL', '');

-- Values are text; the code converts each known key.
CREATE TABLE CONSTANT (KEY TEXT PRIMARY KEY, VALUE TEXT);
INSERT INTO CONSTANT VALUES ('last_game_level', '20102');
INSERT INTO CONSTANT VALUES ('point_perfect_win', '3');
INSERT INTO CONSTANT VALUES ('point_win', '2');
INSERT INTO CONSTANT VALUES ('point_lose', '1');
INSERT INTO CONSTANT VALUES ('point_perfect_lose', '0');
INSERT INTO CONSTANT VALUES ('initial_player_hp', '100');
INSERT INTO CONSTANT VALUES ('level_up_hp_increase', '10');
INSERT INTO CONSTANT VALUES ('max_player_level', '10');
INSERT INTO CONSTANT VALUES ('puzzle_matched_piece_to_food', '1');
INSERT INTO CONSTANT VALUES ('puzzle_chain_duration', '1.5');
INSERT INTO CONSTANT VALUES ('puzzle_hint_delay', '5');
INSERT INTO CONSTANT VALUES ('puzzle_fury_mode_duration', '10');
INSERT INTO CONSTANT VALUES ('energy_time', '10');
INSERT INTO CONSTANT VALUES ('energy_units', '5');
INSERT INTO CONSTANT VALUES ('recycle_base_return', '10');
INSERT INTO CONSTANT VALUES ('recycle_growth_per_power', '1');
INSERT INTO CONSTANT VALUES ('coffee_gift_timeout_hours', '24');
INSERT INTO CONSTANT VALUES ('game_center_prefix_id', 'ach_');
INSERT INTO CONSTANT VALUES ('last_map', '2');

-- INITIAL_CHARACTER: the tutorial team {slot:character id,...}, two for each round of a match; INITIAL_CHARACTER_IN_LAB:
-- the character the tutorial's gacha gives {slot:character id}.
CREATE TABLE TUTORIAL_KEY_VALUE (key TEXT PRIMARY KEY, value TEXT);
INSERT INTO TUTORIAL_KEY_VALUE VALUES ('INITIAL_CHARACTER', '{1:1,2:3,3:2,4:4,5:1000305,6:1000605}');
INSERT INTO TUTORIAL_KEY_VALUE VALUES ('INITIAL_CHARACTER_IN_LAB', '{1:5}');

-- Bundle ids are a table's asset_bundle_id plus its kind's offset (creatures 10000, battle
-- backgrounds 20000, maps 30000).
CREATE TABLE ASSET_BUNDLES (id INTEGER PRIMARY KEY, priority INTEGER, iphone_hash TEXT, android_hash TEXT, osxeditor_hash TEXT);
INSERT INTO ASSET_BUNDLES VALUES (10001, 1, '', '', '');
INSERT INTO ASSET_BUNDLES VALUES (20001, 1, '', '', '');
INSERT INTO ASSET_BUNDLES VALUES (30001, 1, '', '', '');
INSERT INTO ASSET_BUNDLES VALUES (30002, 1, '', '', '');

-- type 1: PvP item, 2: boost item; 301 free food, 302 coffee, 401 food and 501 crystals are other items.
CREATE TABLE item (id INTEGER PRIMARY KEY, key_name TEXT, key_description TEXT, type INTEGER, is_tradable INTEGER, is_enabled INTEGER);
INSERT INTO item VALUES (101, 'item_101_name', 'item_101_description', 1, 0, 1);
INSERT INTO item VALUES (102, 'item_102_name', 'item_102_description', 1, 0, 1);
INSERT INTO item VALUES (103, 'item_103_name', 'item_103_description', 1, 0, 1);
INSERT INTO item VALUES (104, 'item_104_name', 'item_104_description', 1, 0, 1);
INSERT INTO item VALUES (157, 'item_157_name', 'item_157_description', 2, 0, 1);
INSERT INTO item VALUES (158, 'item_158_name', 'item_158_description', 2, 0, 1);
INSERT INTO item VALUES (301, 'item_301_name', 'item_301_description', 3, 0, 1);
INSERT INTO item VALUES (302, 'item_302_name', 'item_302_description', 3, 0, 1);
INSERT INTO item VALUES (401, 'item_401_name', 'item_401_description', 4, 0, 1);
INSERT INTO item VALUES (501, 'item_501_name', 'item_501_description', 5, 0, 1);

-- item_type: ShopDataModel.ShopItemType (1 PvP, 3 stamina, 4 food, 5 crystal); payment_type:
-- PurchaseCurrency (4 food, 5 crystals).
CREATE TABLE shop (id INTEGER PRIMARY KEY, item_id INTEGER, key_name TEXT, key_description TEXT, item_type INTEGER, price INTEGER, payment_type INTEGER, num INTEGER, opened_at TEXT, closed_at TEXT);
INSERT INTO shop VALUES (1, 101, 'item_101_name', 'item_101_description', 1, 100, 4, 1, '', '');
INSERT INTO shop VALUES (2, 102, 'item_102_name', 'item_102_description', 1, 100, 4, 1, '', '');
INSERT INTO shop VALUES (3, 103, 'item_103_name', 'item_103_description', 1, 200, 4, 1, '', '');
INSERT INTO shop VALUES (4, 104, 'item_104_name', 'item_104_description', 1, 200, 4, 1, '', '');
INSERT INTO shop VALUES (5, 157, 'item_157_name', 'item_157_description', 0, 50, 4, 1, '', '');
INSERT INTO shop VALUES (6, 158, 'item_158_name', 'item_158_description', 0, 50, 4, 1, '', '');
INSERT INTO shop VALUES (7, 401, 'item_401_name', 'item_401_description', 4, 1, 5, 100, '', '');
INSERT INTO shop VALUES (8, 302, 'item_302_name', 'item_302_description', 3, 1, 5, 1, '', '');
INSERT INTO shop VALUES (9, 501, 'item_501_name', 'item_501_description', 5, 10, 5, 10, '', '');

-- type: CharacterDataModel.Type (1 flammable .. 5 high voltage); rarity 1 common .. 4 super rare.
-- Evolutions of a family follow its first by id; evolution 0 is a special character.
CREATE TABLE character (id INTEGER PRIMARY KEY, key_name TEXT, key_description TEXT, type INTEGER, rarity INTEGER, power INTEGER, max_power INTEGER, max_level INTEGER, evolution INTEGER, max_evolution INTEGER, key_growth_curve TEXT, price INTEGER, skill_id1 INTEGER, skill_id2 INTEGER, skill_id3 INTEGER, unlock_player_level INTEGER, asset_bundle_id INTEGER, is_tradable INTEGER, is_enabled INTEGER);
INSERT INTO character VALUES (1, 'character_1_name', 'character_1_description', 1, 1, 100, 200, 5, 1, 2, 'normal', 50, 1, 0, 0, 1, 1, 1, 1);
INSERT INTO character VALUES (2, 'character_2_name', 'character_2_description', 1, 2, 200, 400, 5, 2, 2, 'normal', 100, 1, 0, 0, 1, 1, 1, 1);
INSERT INTO character VALUES (3, 'character_3_name', 'character_3_description', 2, 1, 100, 200, 5, 1, 2, 'normal', 50, 2, 0, 0, 1, 1, 1, 1);
INSERT INTO character VALUES (4, 'character_4_name', 'character_4_description', 2, 2, 200, 400, 5, 2, 2, 'normal', 100, 2, 0, 0, 1, 1, 1, 1);
INSERT INTO character VALUES (5, 'character_5_name', 'character_5_description', 3, 3, 150, 300, 5, 0, 0, 'normal', 80, 1, 0, 0, 1, 1, 1, 1);
-- The tutorial's two scripted opponents field these (MatchManager.GenerateFirst/SecondPvpTutorialOpponent).
INSERT INTO character VALUES (1000305, 'character_1000305_name', 'character_1000305_description', 1, 1, 100, 200, 5, 1, 2, 'normal', 50, 1, 0, 0, 1, 1, 1, 1);
INSERT INTO character VALUES (1000605, 'character_1000605_name', 'character_1000605_description', 2, 1, 100, 200, 5, 1, 2, 'normal', 50, 2, 0, 0, 1, 1, 1, 1);
INSERT INTO character VALUES (1001302, 'character_1001302_name', 'character_1001302_description', 3, 1, 100, 200, 5, 1, 2, 'normal', 50, 1, 0, 0, 1, 1, 1, 1);
INSERT INTO character VALUES (1006101, 'character_1006101_name', 'character_1006101_description', 1, 1, 100, 200, 5, 1, 2, 'normal', 50, 1, 0, 0, 1, 1, 1, 1);
INSERT INTO character VALUES (1007003, 'character_1007003_name', 'character_1007003_description', 2, 1, 100, 200, 5, 1, 2, 'normal', 50, 2, 0, 0, 1, 1, 1, 1);
INSERT INTO character VALUES (1010103, 'character_1010103_name', 'character_1010103_description', 3, 1, 100, 200, 5, 1, 2, 'normal', 50, 1, 0, 0, 1, 1, 1, 1);

-- exp: the food a level costs; value: the growth reached at a level (max_level's is the top).
CREATE TABLE character_level (id INTEGER PRIMARY KEY, curve TEXT, level INTEGER, exp INTEGER);
INSERT INTO character_level VALUES (1, 'normal', 1, 0);
INSERT INTO character_level VALUES (2, 'normal', 2, 100);
INSERT INTO character_level VALUES (3, 'normal', 3, 200);
INSERT INTO character_level VALUES (4, 'normal', 4, 300);
INSERT INTO character_level VALUES (5, 'normal', 5, 400);
CREATE TABLE character_growth_curve (id INTEGER PRIMARY KEY, curve TEXT, level INTEGER, value TEXT);
INSERT INTO character_growth_curve VALUES (1, 'normal', 1, '1');
INSERT INTO character_growth_curve VALUES (2, 'normal', 2, '2');
INSERT INTO character_growth_curve VALUES (3, 'normal', 3, '3');
INSERT INTO character_growth_curve VALUES (4, 'normal', 4, '4');
INSERT INTO character_growth_curve VALUES (5, 'normal', 5, '5');

-- skill_type: 0 tutorial, 1 point boost, 2 special pattern, 3 colour swap, 4 colour pattern.
CREATE TABLE skill (id INTEGER PRIMARY KEY, key_name TEXT, key_description TEXT, skill_type INTEGER, skill_func_arg1 INTEGER, skill_func_arg2 REAL, skill_func_arg3 INTEGER, skill_func_arg4 INTEGER, skill_func_arg5 INTEGER, match_to_act INTEGER, sound_id TEXT, animation_id TEXT);
INSERT INTO skill VALUES (1, 'skill_1_name', 'skill_1_description', 1, 5, 20, 0, 0, 0, 10, '', '');
INSERT INTO skill VALUES (2, 'skill_2_name', 'skill_2_description', 3, 1, 3, 0, 0, 0, 10, '', '');

CREATE TABLE map (id INTEGER PRIMARY KEY, key_name TEXT, key_description TEXT, asset_bundle_id INTEGER, event_id INTEGER);
INSERT INTO map VALUES (1, 'map_1_name', 'map_1_description', 1, 0);
INSERT INTO map VALUES (2, 'map_2_name', 'map_2_description', 2, 0);

CREATE TABLE zone (id INTEGER PRIMARY KEY, key_name TEXT, key_description TEXT, map_id TEXT, game_level_num INTEGER, start_game_level_id INTEGER, release_zone_id TEXT, release_map_id INTEGER);
INSERT INTO zone VALUES (101, 'zone_101_name', 'zone_101_description', '1', 5, 10101, '', 0);
INSERT INTO zone VALUES (201, 'zone_201_name', 'zone_201_description', '2', 2, 20101, '', 0);

-- Level ids are map, zone and level (10101 is map 1, zone 01, level 01). battle_type: 1 PvP,
-- else the boss kind (2 normal, 21 flood, 41 word).
CREATE TABLE game_level (id INTEGER PRIMARY KEY, zone_id INTEGER, game_level_no INTEGER, battle_type INTEGER, puzzle_level_id INTEGER, next_game_level_id TEXT, point_to_complete INTEGER, gift_character_id INTEGER, max_character_inventory INTEGER, asset_bundle_id INTEGER, key_player_rank TEXT, key_player_title TEXT);
INSERT INTO game_level VALUES (10101, 101, 1, 1, 1, '10102', 3, 1, 20, 1, 'metadata_game_level_player_rank1', 'metadata_game_level_player_title1');
INSERT INTO game_level VALUES (10102, 101, 2, 1, 1, '10103', 3, 2, 20, 1, 'metadata_game_level_player_rank1', 'metadata_game_level_player_title1');
INSERT INTO game_level VALUES (10103, 101, 3, 2, 2, '10104', 3, 3, 20, 1, 'metadata_game_level_player_rank1', 'metadata_game_level_player_title1');
INSERT INTO game_level VALUES (10104, 101, 4, 21, 2, '10105', 3, 1, 20, 1, 'metadata_game_level_player_rank1', 'metadata_game_level_player_title1');
INSERT INTO game_level VALUES (10105, 101, 5, 41, 2, '20101', 3, 2, 20, 1, 'metadata_game_level_player_rank1', 'metadata_game_level_player_title1');
INSERT INTO game_level VALUES (20101, 201, 1, 1, 1, '20102', 3, 1, 20, 1, 'metadata_game_level_player_rank1', 'metadata_game_level_player_title1');
INSERT INTO game_level VALUES (20102, 201, 2, 21, 2, '', 3, 1, 20, 1, 'metadata_game_level_player_rank1', 'metadata_game_level_player_title1');

CREATE TABLE puzzle_level (id INTEGER PRIMARY KEY, existing_probability INTEGER, nonexisting_probability INTEGER, drop_pattern_id INTEGER, score_threshold1 INTEGER, score_threshold2 INTEGER, score_threshold3 INTEGER, time_limit INTEGER);
INSERT INTO puzzle_level VALUES (1, 50, 50, 1, 1000, 2000, 3000, 60);
INSERT INTO puzzle_level VALUES (2, 50, 50, 1, 5000, 25000, 100000, 60);

-- Keyed by the chain or combo number, from 1 up.
CREATE TABLE puzzle_combo (id INTEGER PRIMARY KEY, combo INTEGER, multiplier REAL);
INSERT INTO puzzle_combo VALUES (1, 1, 1.0);
INSERT INTO puzzle_combo VALUES (2, 2, 1.5);
INSERT INTO puzzle_combo VALUES (3, 3, 2.0);
CREATE TABLE puzzle_chain_special (id INTEGER PRIMARY KEY, chain INTEGER, multiplier REAL);
INSERT INTO puzzle_chain_special VALUES (1, 1, 1.0);
INSERT INTO puzzle_chain_special VALUES (2, 2, 1.5);
INSERT INTO puzzle_chain_special VALUES (3, 3, 2.0);
-- Each special set off by a blast is one chain further; a 7x7 board's specials reach at most 50.
WITH RECURSIVE n(chain) AS (SELECT 4 UNION ALL SELECT chain + 1 FROM n WHERE chain < 50)
INSERT INTO puzzle_chain_special SELECT chain, chain, (chain + 1) / 2.0 FROM n;

CREATE TABLE puzzle_drop_pattern (id INTEGER PRIMARY KEY, drop_pattern_id TEXT, puzzle_piece_id TEXT, probability REAL);
INSERT INTO puzzle_drop_pattern VALUES (1, '1', '1', 0.2);
INSERT INTO puzzle_drop_pattern VALUES (2, '1', '2', 0.2);
INSERT INTO puzzle_drop_pattern VALUES (3, '1', '3', 0.2);
INSERT INTO puzzle_drop_pattern VALUES (4, '1', '4', 0.2);
INSERT INTO puzzle_drop_pattern VALUES (5, '1', '5', 0.2);

CREATE TABLE boss_black (id INTEGER PRIMARY KEY, key_name TEXT, game_level_id INTEGER, boss_size_x INTEGER, boss_size_y INTEGER, boss_speed INTEGER, boss_max_horizontal_move INTEGER, boss_moving_probability TEXT, boss_time_lost_per_hit INTEGER, boss_point INTEGER, boss_food INTEGER, boss_reappear INTEGER, black_point INTEGER, black_food INTEGER, black_add_speed INTEGER, black_time_frozen INTEGER);
INSERT INTO boss_black VALUES (1, 'boss_1_name', 10103, 2, 2, 1, 1, '50,50', 5, 100, 10, 10, 10, 1, 1, 3);

CREATE TABLE boss_shadow (id INTEGER PRIMARY KEY, key_name TEXT, game_level_id INTEGER, key_mode_to_start TEXT, max_turns INTEGER, rush_mode_start INTEGER, damage_per_hit INTEGER, number_of_entity INTEGER, min_turns_to_move INTEGER, max_turns_to_move INTEGER, min_time_to_move REAL, max_time_to_move REAL, food_conversion INTEGER, moving_piece_probability TEXT, max_horizontal_move INTEGER, placement_probability TEXT);
INSERT INTO boss_shadow VALUES (1, 'boss_1_name', 10103, 'ui_boss_time', 20, 5, 10, 2, 1, 3, 1.0, 3.0, 1, '50,50', 1, '50,50');

CREATE TABLE boss_flood (id INTEGER PRIMARY KEY, key_name TEXT, game_level_id INTEGER, rise_rate REAL, rise_rate_update REAL, rise_rate_increase REAL, pause_min_time REAL, pause_max_time REAL, drain_per_piece REAL);
INSERT INTO boss_flood VALUES (1, 'boss_1_name', 10104, 1.0, 5.0, 0.1, 1.0, 2.0, 0.5);
INSERT INTO boss_flood VALUES (2, 'boss_1_name', 20102, 1.0, 5.0, 0.1, 1.0, 2.0, 0.5);

CREATE TABLE boss_word (id INTEGER PRIMARY KEY, key_name TEXT, game_level_id INTEGER, word TEXT, min_movements_between_pieces INTEGER, max_movements_between_pieces INTEGER, min_time_to_recycle_pieces REAL, max_time_to_recycle_pieces REAL);
INSERT INTO boss_word VALUES (1, 'boss_1_name', 10105, 'FOOD', 2, 4, 2.0, 4.0);

-- Looked up by MatchManager.MatchPuzzleType (2, 21, 41); arg1 is the continue time or sponges.
CREATE TABLE boss_shop (id INTEGER PRIMARY KEY, key_name TEXT, key_description TEXT, price_increment INTEGER, price_base INTEGER, payment_type INTEGER, arg1 INTEGER, arg2 INTEGER, arg3 TEXT);
INSERT INTO boss_shop VALUES (2, 'ui_boss_time', 'ui_boss_time_description', 5, 10, 5, 15, 0, '');
INSERT INTO boss_shop VALUES (21, 'ui_boss_time', 'ui_boss_flood_description', 5, 10, 5, 3, 0, '');
INSERT INTO boss_shop VALUES (41, 'ui_boss_time', 'ui_boss_word_description', 5, 10, 5, 15, 0, '');

CREATE TABLE enemy_party (id INTEGER PRIMARY KEY, game_level INTEGER, character_id1 INTEGER, character_id2 INTEGER, character_id3 INTEGER, character_id4 INTEGER, character_id5 INTEGER, character_id6 INTEGER, item_id1 INTEGER, item_id1_probability INTEGER, item_id2 INTEGER, item_id2_probability INTEGER, item_id3 INTEGER, item_id3_probability INTEGER, item_interval INTEGER, score_min INTEGER, score_max INTEGER);
INSERT INTO enemy_party VALUES (1, 1, 1, 3, 2, 4, 5, 1, 101, 30, 102, 30, 103, 30, 10, 5, 15);
INSERT INTO enemy_party VALUES (2, 2, 1, 3, 2, 4, 5, 1, 101, 30, 102, 30, 103, 30, 10, 5, 15);

CREATE TABLE gacha (id INTEGER PRIMARY KEY, key_name TEXT, key_description TEXT, key_info TEXT, item_id INTEGER, payment_type INTEGER, price1 INTEGER, price2 INTEGER, num1 INTEGER, num2 INTEGER, opened_at TEXT, close_at TEXT, display_order INTEGER, max_draw_num INTEGER, show_card_rule TEXT, banner_id INTEGER, sr_bonus_banner_id INTEGER, sr_bonus_character_ids INTEGER, sr_bonus_opened_at TEXT, sr_bonus_closed_at TEXT, event_id INTEGER, is_count_down INTEGER, step_up_id INTEGER, step_up_num INTEGER, is_retry INTEGER, is_loop INTEGER);
INSERT INTO gacha VALUES (1, 'gacha_1_name', 'gacha_1_description', 'gacha_1_info', 0, 4, 300, 0, 1, 0, '', '', 1, 0, '', 0, 0, 0, '', '', 0, 0, 0, 0, 0, 0);

-- type: GiftDataModel.GiftType (1 PvP item, 3 coffee, 4 food, 5 crystal, 7 character).
CREATE TABLE gift (id INTEGER PRIMARY KEY, type INTEGER, bundle_id TEXT, object_id INTEGER, value TEXT);
INSERT INTO gift VALUES (1, 7, '', 2, '1');
INSERT INTO gift VALUES (2, 4, '', 0, '100');
INSERT INTO gift VALUES (3, 1, '', 101, '1');
INSERT INTO gift VALUES (9999, 3, '', 0, '1');

-- key is the achievement's id; type is an AchievementDataModel.achievementType name.
CREATE TABLE achievement (key TEXT, id INTEGER PRIMARY KEY, key_name TEXT, key_description TEXT, game_stat_key TEXT, fb_points INTEGER, ios_points INTEGER, google_points INTEGER, operation TEXT, comparison TEXT, type TEXT, gift_id INTEGER);
INSERT INTO achievement VALUES ('first_win', 1, 'achievement_1_name', 'achievement_1_description', 'WINS', 10, 10, 10, 'GREATERTHAN', '0', 'First Steps', 2);

-- trigger and character are enum names; dialogue_pos 1-4.
CREATE TABLE narrative (id INTEGER PRIMARY KEY, key_name TEXT, trigger TEXT, operation TEXT, comparison INTEGER, dialogue_pos INTEGER, character TEXT, animation INTEGER, is_enabled INTEGER);
INSERT INTO narrative VALUES (1, 'narrative_1', 'FIRST_ENTER_MAP', 'EQUALS', 1, 1, 'DIGIT', 0, 1);

-- Text for each localisation key in English, Spanish and Japanese; a language left NULL has no
-- text yet.
CREATE TABLE localization (key TEXT PRIMARY KEY, en TEXT, es TEXT, jp TEXT);
CREATE TABLE narrative_localization (key TEXT PRIMARY KEY, en TEXT, es TEXT, jp TEXT);
INSERT INTO localization VALUES ('metadata_character_type_normal', 'Normal', NULL, NULL);
INSERT INTO localization VALUES ('metadata_character_type_special', 'Special', NULL, NULL);
INSERT INTO localization VALUES ('metadata_game_level_player_rank1', 'Rookie', NULL, NULL);
INSERT INTO localization VALUES ('metadata_game_level_player_title1', 'Beginner', NULL, NULL);
INSERT INTO localization VALUES ('post_facebook_text', 'Come and play with me!', NULL, NULL);
INSERT INTO localization VALUES ('post_facebook_title', 'Thingies', NULL, NULL);
INSERT INTO localization VALUES ('ui_achievement_complete', 'Achievement complete!', NULL, NULL);
INSERT INTO localization VALUES ('ui_body_food_credits', 'You need more food.', NULL, NULL);
INSERT INTO localization VALUES ('ui_body_max_level', 'This creature is at its max level.', NULL, NULL);
INSERT INTO localization VALUES ('ui_body_no_stamina', 'You have no coffee left.', NULL, NULL);
INSERT INTO localization VALUES ('ui_body_not_enough_food', 'You do not have enough food.', NULL, NULL);
INSERT INTO localization VALUES ('ui_body_not_enough_resources', 'You do not have enough resources.', NULL, NULL);
INSERT INTO localization VALUES ('ui_body_notification', 'Turn notifications on?', NULL, NULL);
INSERT INTO localization VALUES ('ui_body_really_logout', 'Do you really want to log out?', NULL, NULL);
INSERT INTO localization VALUES ('ui_boss_flood_description', 'Drain the water before it fills the board!', NULL, NULL);
INSERT INTO localization VALUES ('ui_boss_time', 'Time Boss', NULL, NULL);
INSERT INTO localization VALUES ('ui_boss_time_description', 'Beat the boss before time runs out!', NULL, NULL);
INSERT INTO localization VALUES ('ui_boss_word_description', 'Spell the word to beat the boss!', NULL, NULL);
INSERT INTO localization VALUES ('ui_broom_closet_description', 'Your lab is full.', NULL, NULL);
INSERT INTO localization VALUES ('ui_broom_closet_title', 'Broom Closet', NULL, NULL);
INSERT INTO localization VALUES ('ui_cancel', 'Cancel', NULL, NULL);
INSERT INTO localization VALUES ('ui_challenged_description', 'wants to battle you!', NULL, NULL);
INSERT INTO localization VALUES ('ui_challenging_opponent', 'Challenging opponent...', NULL, NULL);
INSERT INTO localization VALUES ('ui_collection_rank', 'Rank', NULL, NULL);
INSERT INTO localization VALUES ('ui_collection_title', 'Collection', NULL, NULL);
INSERT INTO localization VALUES ('ui_crystals', 'Crystals', NULL, NULL);
INSERT INTO localization VALUES ('ui_day', 'day', NULL, NULL);
INSERT INTO localization VALUES ('ui_days', 'days', NULL, NULL);
INSERT INTO localization VALUES ('ui_disconnected', 'Disconnected', NULL, NULL);
INSERT INTO localization VALUES ('ui_error', 'Error', NULL, NULL);
INSERT INTO localization VALUES ('ui_error_downloading_ab_body', 'Could not download the game data.', NULL, NULL);
INSERT INTO localization VALUES ('ui_error_downloading_ab_title', 'Download error', NULL, NULL);
INSERT INTO localization VALUES ('ui_facebook_cancel', 'Cancelled', NULL, NULL);
INSERT INTO localization VALUES ('ui_facebook_denied', 'Permission denied', NULL, NULL);
INSERT INTO localization VALUES ('ui_facebook_error', 'Facebook error', NULL, NULL);
INSERT INTO localization VALUES ('ui_facebook_fail', 'Could not post', NULL, NULL);
INSERT INTO localization VALUES ('ui_facebook_login', 'Log in with Facebook', NULL, NULL);
INSERT INTO localization VALUES ('ui_facebook_logout_body', 'Log out of Facebook?', NULL, NULL);
INSERT INTO localization VALUES ('ui_facebook_logout_title', 'Facebook', NULL, NULL);
INSERT INTO localization VALUES ('ui_facebook_success', 'Posted!', NULL, NULL);
INSERT INTO localization VALUES ('ui_food', 'Food', NULL, NULL);
INSERT INTO localization VALUES ('ui_friend_rewards', 'Friend rewards', NULL, NULL);
INSERT INTO localization VALUES ('ui_friends_maximum', 'You have the most friends you can have.', NULL, NULL);
INSERT INTO localization VALUES ('ui_friends_request_body', 'Send a friend request?', NULL, NULL);
INSERT INTO localization VALUES ('ui_friends_request_title', 'Friend request', NULL, NULL);
INSERT INTO localization VALUES ('ui_friends_select', 'Select friends', NULL, NULL);
INSERT INTO localization VALUES ('ui_gifts_description', 'A gift from a friend', NULL, NULL);
INSERT INTO localization VALUES ('ui_h2hbattle_rejected', 'The battle was rejected.', NULL, NULL);
INSERT INTO localization VALUES ('ui_head_to_head', 'Head to head', NULL, NULL);
INSERT INTO localization VALUES ('ui_home_really_quit', 'Do you really want to quit?', NULL, NULL);
INSERT INTO localization VALUES ('ui_hour', 'hour', NULL, NULL);
INSERT INTO localization VALUES ('ui_hours', 'hours', NULL, NULL);
INSERT INTO localization VALUES ('ui_invite', 'Invite', NULL, NULL);
INSERT INTO localization VALUES ('ui_login', 'Log in', NULL, NULL);
INSERT INTO localization VALUES ('ui_logout', 'Log out', NULL, NULL);
INSERT INTO localization VALUES ('ui_mobacoins', 'MobaCoins', NULL, NULL);
INSERT INTO localization VALUES ('ui_network_error', 'Network error', NULL, NULL);
INSERT INTO localization VALUES ('ui_network_error_debug', 'Code: ', NULL, NULL);
INSERT INTO localization VALUES ('ui_network_error_description', ' Description: ', NULL, NULL);
INSERT INTO localization VALUES ('ui_network_error_message', ' Message: ', NULL, NULL);
INSERT INTO localization VALUES ('ui_new_mobage_in_game_alert_body', 'You have a new message.', NULL, NULL);
INSERT INTO localization VALUES ('ui_new_mobage_in_game_alert_title', 'Message', NULL, NULL);
INSERT INTO localization VALUES ('ui_no', 'No', NULL, NULL);
INSERT INTO localization VALUES ('ui_not_implemented', 'Coming soon', NULL, NULL);
INSERT INTO localization VALUES ('ui_ok', 'OK', NULL, NULL);
INSERT INTO localization VALUES ('ui_player_not_available', 'The player is not available.', NULL, NULL);
INSERT INTO localization VALUES ('ui_popup_asc_success_description', 'Your crystals have arrived.', NULL, NULL);
INSERT INTO localization VALUES ('ui_popup_asc_success_title', 'Thank you!', NULL, NULL);
INSERT INTO localization VALUES ('ui_popup_body_maintenance', 'The game is under maintenance.', NULL, NULL);
INSERT INTO localization VALUES ('ui_popup_body_sync', 'Your game needs to sync.', NULL, NULL);
INSERT INTO localization VALUES ('ui_popup_cannot_connect', 'Cannot connect to the server.', NULL, NULL);
INSERT INTO localization VALUES ('ui_popup_error_claiming_crystals_message', 'Your crystals could not be claimed.', NULL, NULL);
INSERT INTO localization VALUES ('ui_popup_error_claiming_crystals_title', 'Error', NULL, NULL);
INSERT INTO localization VALUES ('ui_popup_invalid_session_message', 'Your session has ended.', NULL, NULL);
INSERT INTO localization VALUES ('ui_popup_invalid_session_title', 'Session ended', NULL, NULL);
INSERT INTO localization VALUES ('ui_popup_maintenance', 'Maintenance', NULL, NULL);
INSERT INTO localization VALUES ('ui_popup_max_coffee_reached_message', 'Your coffee is full.', NULL, NULL);
INSERT INTO localization VALUES ('ui_popup_max_coffee_reached_title', 'Coffee full', NULL, NULL);
INSERT INTO localization VALUES ('ui_popup_title_sync', 'Sync', NULL, NULL);
INSERT INTO localization VALUES ('ui_popup_try_again', 'Please try again.', NULL, NULL);
INSERT INTO localization VALUES ('ui_popup_try_later', 'Please try again later.', NULL, NULL);
INSERT INTO localization VALUES ('ui_quit', 'Quit', NULL, NULL);
INSERT INTO localization VALUES ('ui_ready', 'Ready', NULL, NULL);
INSERT INTO localization VALUES ('ui_rejected_title', 'Rejected', NULL, NULL);
INSERT INTO localization VALUES ('ui_retry', 'Retry', NULL, NULL);
INSERT INTO localization VALUES ('ui_search_friend_min_word_to_search', 'Type at least three letters.', NULL, NULL);
INSERT INTO localization VALUES ('ui_settings_notifications', 'Notifications', NULL, NULL);
INSERT INTO localization VALUES ('ui_sorry', 'Sorry', NULL, NULL);
INSERT INTO localization VALUES ('ui_sync', 'Sync', NULL, NULL);
INSERT INTO localization VALUES ('ui_thingie_rescued', 'Thingie rescued!', NULL, NULL);
INSERT INTO localization VALUES ('ui_title_buy_result', 'Purchase', NULL, NULL);
INSERT INTO localization VALUES ('ui_title_max_level', 'Max level', NULL, NULL);
INSERT INTO localization VALUES ('ui_title_notification', 'Notifications', NULL, NULL);
INSERT INTO localization VALUES ('ui_title_recycle', 'Recycle', NULL, NULL);
INSERT INTO localization VALUES ('ui_title_team', 'Team', NULL, NULL);
INSERT INTO localization VALUES ('ui_try_again', 'Try again', NULL, NULL);
INSERT INTO localization VALUES ('ui_unlock_gift_boss_description_3', 'Coffee', NULL, NULL);
INSERT INTO localization VALUES ('ui_unlock_gift_boss_description_4', 'Food', NULL, NULL);
INSERT INTO localization VALUES ('ui_unlock_gift_boss_description_5', 'Crystals', NULL, NULL);
INSERT INTO localization VALUES ('ui_unlock_gift_boss_description_8', 'More lab space', NULL, NULL);
INSERT INTO localization VALUES ('ui_unlock_gift_boss_description_9', 'More collection space', NULL, NULL);
INSERT INTO localization VALUES ('ui_waiting_opponent', 'Waiting for opponent...', NULL, NULL);
INSERT INTO localization VALUES ('ui_yes', 'Yes', NULL, NULL);
INSERT INTO localization VALUES ('ui_you_been_challenge', 'You have been challenged!', NULL, NULL);
INSERT INTO localization VALUES ('character_1_name', 'Sprout', NULL, NULL);
INSERT INTO localization VALUES ('character_1_description', 'A small creature that loves fire.', NULL, NULL);
INSERT INTO localization VALUES ('character_2_name', 'Blaze', NULL, NULL);
INSERT INTO localization VALUES ('character_2_description', 'Sprout, grown up.', NULL, NULL);
INSERT INTO localization VALUES ('character_3_name', 'Drop', NULL, NULL);
INSERT INTO localization VALUES ('character_3_description', 'A small creature that loves water.', NULL, NULL);
INSERT INTO localization VALUES ('character_4_name', 'Wave', NULL, NULL);
INSERT INTO localization VALUES ('character_4_description', 'Drop, grown up.', NULL, NULL);
INSERT INTO localization VALUES ('character_5_name', 'Leaf', NULL, NULL);
INSERT INTO localization VALUES ('character_5_description', 'A rare creature of the woods.', NULL, NULL);
INSERT INTO localization VALUES ('skill_1_name', 'Point Boost', NULL, NULL);
INSERT INTO localization VALUES ('skill_1_description', 'More points for a while.', NULL, NULL);
INSERT INTO localization VALUES ('skill_2_name', 'Colour Swap', NULL, NULL);
INSERT INTO localization VALUES ('skill_2_description', 'Turns pieces into this creature''s colour.', NULL, NULL);
INSERT INTO localization VALUES ('item_101_name', 'Item 101', NULL, NULL);
INSERT INTO localization VALUES ('item_101_description', 'A prank for your opponent.', NULL, NULL);
INSERT INTO localization VALUES ('item_102_name', 'Item 102', NULL, NULL);
INSERT INTO localization VALUES ('item_102_description', 'A prank for your opponent.', NULL, NULL);
INSERT INTO localization VALUES ('item_103_name', 'Item 103', NULL, NULL);
INSERT INTO localization VALUES ('item_103_description', 'A prank for your opponent.', NULL, NULL);
INSERT INTO localization VALUES ('item_104_name', 'Item 104', NULL, NULL);
INSERT INTO localization VALUES ('item_104_description', 'A prank for your opponent.', NULL, NULL);
INSERT INTO localization VALUES ('item_157_name', 'Boost 157', NULL, NULL);
INSERT INTO localization VALUES ('item_157_description', 'A boost for your next battle.', NULL, NULL);
INSERT INTO localization VALUES ('item_158_name', 'Boost 158', NULL, NULL);
INSERT INTO localization VALUES ('item_158_description', 'A boost for your next battle.', NULL, NULL);
INSERT INTO localization VALUES ('item_301_name', 'Free food', NULL, NULL);
INSERT INTO localization VALUES ('item_301_description', 'Food for free.', NULL, NULL);
INSERT INTO localization VALUES ('item_302_name', 'Coffee', NULL, NULL);
INSERT INTO localization VALUES ('item_302_description', 'One more battle.', NULL, NULL);
INSERT INTO localization VALUES ('item_401_name', 'Food', NULL, NULL);
INSERT INTO localization VALUES ('item_401_description', 'Food for your creatures.', NULL, NULL);
INSERT INTO localization VALUES ('item_501_name', 'Crystals', NULL, NULL);
INSERT INTO localization VALUES ('item_501_description', 'A pile of crystals.', NULL, NULL);
INSERT INTO localization VALUES ('map_1_name', 'Landiland', NULL, NULL);
INSERT INTO localization VALUES ('map_1_description', 'The first map.', NULL, NULL);
INSERT INTO localization VALUES ('zone_101_name', 'Zone 1', NULL, NULL);
INSERT INTO localization VALUES ('zone_101_description', 'The first zone.', NULL, NULL);
INSERT INTO localization VALUES ('map_2_name', 'Swampiland', NULL, NULL);
INSERT INTO localization VALUES ('map_2_description', 'The second map.', NULL, NULL);
INSERT INTO localization VALUES ('zone_201_name', 'Zone 1', NULL, NULL);
INSERT INTO localization VALUES ('zone_201_description', 'The first zone of the second map.', NULL, NULL);
INSERT INTO localization VALUES ('boss_1_name', 'The Boss', NULL, NULL);
INSERT INTO localization VALUES ('gacha_1_name', 'Lab', NULL, NULL);
INSERT INTO localization VALUES ('gacha_1_description', 'Rescue a thingie.', NULL, NULL);
INSERT INTO localization VALUES ('gacha_1_info', 'One creature a try.', NULL, NULL);
INSERT INTO localization VALUES ('achievement_1_name', 'First win', NULL, NULL);
INSERT INTO localization VALUES ('achievement_1_description', 'Win a battle.', NULL, NULL);
INSERT INTO narrative_localization VALUES ('narrative_1', 'Welcome to the map!', NULL, NULL);
