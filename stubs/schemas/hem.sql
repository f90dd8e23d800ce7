-- Stand-in for the tables of Holdem Manager (HEM): only what DorbeRex's queries use.
CREATE TABLE players (player_id serial PRIMARY KEY, site_id int, playername text);
CREATE TABLE handhistories (handhistory_id serial PRIMARY KEY, site_id int, gamenumber bigint, handtimestamp timestamp,
  bigblind numeric, istourney bool, gametype int /* 0 hold'em, 1 omaha */, handhistory text, marked bool DEFAULT false);
CREATE TABLE playerhands (player_id int, handhistory_id int, numberofplayers int, vpip bool, pfr bool, postflopbets int,
  postflopraises int, postflopcalls int, netamount numeric);
CREATE TABLE notes (player_id int PRIMARY KEY, notedate timestamp, note text, specialchar text);
