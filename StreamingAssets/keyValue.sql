-- The device's key-value store (KeyValueStorage): each key is its storage's name, "_" and the key
-- (TUTORIAL_CURRENT_STEP); values are text. A new install has only its tutorial step: no notice
-- or narrative records and no settings yet.
-- The build turns this file into keyValue.db (sqlite3 keyValue.db < keyValue.sql).

CREATE TABLE key_value (key TEXT PRIMARY KEY, value TEXT);

-- A new install starts the tutorial at its first step (no stored step reads as a finished
-- tutorial).
INSERT INTO key_value VALUES ('TUTORIAL_CURRENT_STEP', 'Register');
