-- Stand-in for the tables of PokerTracker 3 (PT3): only what DorbeRex's queries use.
CREATE TABLE player (id_player serial PRIMARY KEY, id_site int, player_name text);
CREATE TABLE hand_histories (id_hand serial PRIMARY KEY, id_site int, hand_no bigint, date_played timestamp, amt_bb numeric,
  flg_tourney bool, id_gametype int /* 0 hold'em, 1 omaha */, history text, flg_marked bool DEFAULT false);
CREATE TABLE hand_player_statistics (id_player int, id_hand int, cnt_players int, flg_vpip bool, flg_p_raise bool,
  cnt_f_bet int, cnt_f_raise int, cnt_f_call int, amt_won numeric);
CREATE TABLE notes (id_player int PRIMARY KEY, date_note timestamp, txt_note text, special_char text);
