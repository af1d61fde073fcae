-- ArCalc: Schema der Datenbank (PostgreSQL) und Grunddaten
-- psql -d arcalc -f src/ArCalc.sql

CREATE TABLE norm (id integer PRIMARY KEY, name text NOT NULL);

-- Projekte und Varianten (eine Variante ist eine Zeichnung)
CREATE TABLE cad_project (id integer PRIMARY KEY, norm_id integer NOT NULL REFERENCES norm, number text NOT NULL, name text, description text);
CREATE SEQUENCE cad_project_id_seq OWNED BY cad_project.id;
CREATE TABLE cad_variant (id serial PRIMARY KEY, project_id integer NOT NULL REFERENCES cad_project ON DELETE CASCADE, name text NOT NULL, UNIQUE (project_id, name));
CREATE TABLE cad_storey (variant_id integer REFERENCES cad_variant ON DELETE CASCADE, id integer, building_id integer NOT NULL, building_name text NOT NULL, name text NOT NULL, PRIMARY KEY (variant_id, id));

-- Objektarten mit Wertarten und Attributen, Gewerke
CREATE TABLE object_kind (id integer PRIMARY KEY, name text NOT NULL UNIQUE, for_cost boolean NOT NULL DEFAULT true);
CREATE TABLE value_kind (id integer PRIMARY KEY, name text NOT NULL UNIQUE);
CREATE TABLE attribute (id integer PRIMARY KEY, name text NOT NULL UNIQUE);
CREATE TABLE object_kind_value (object_kind_id integer REFERENCES object_kind, value_kind_id integer REFERENCES value_kind, PRIMARY KEY (object_kind_id, value_kind_id));
CREATE TABLE object_kind_attribute (object_kind_id integer REFERENCES object_kind, attribute_id integer REFERENCES attribute, PRIMARY KEY (object_kind_id, attribute_id));
CREATE TABLE predefined_value (attribute_id integer REFERENCES attribute, name text, PRIMARY KEY (attribute_id, name));
CREATE TABLE craft (id integer PRIMARY KEY, name text NOT NULL UNIQUE);

-- CAD-Objekte einer Variante mit Werten, Formelzeilen, Attributen und Kosten
CREATE TABLE cad_object (id serial PRIMARY KEY, variant_id integer NOT NULL REFERENCES cad_variant ON DELETE CASCADE, cad_id text NOT NULL,
  building_id integer NOT NULL, storey_id integer NOT NULL, object_kind_id integer NOT NULL REFERENCES object_kind, display_text text NOT NULL, UNIQUE (variant_id, cad_id));
CREATE TABLE cad_object_value (id serial PRIMARY KEY, object_id integer NOT NULL REFERENCES cad_object ON DELETE CASCADE, value_kind_id integer NOT NULL, craft_id integer NOT NULL DEFAULT 0, value double precision NOT NULL);
CREATE TABLE cad_object_formula (value_id integer REFERENCES cad_object_value ON DELETE CASCADE, line_no integer, formula text NOT NULL, docu_text text NOT NULL DEFAULT '', value double precision NOT NULL DEFAULT 0, PRIMARY KEY (value_id, line_no));
CREATE TABLE cad_object_attribute (id serial PRIMARY KEY, object_id integer NOT NULL REFERENCES cad_object ON DELETE CASCADE, attribute_id integer NOT NULL, value text NOT NULL);
CREATE TABLE cad_object_cost (id serial PRIMARY KEY, object_id integer NOT NULL REFERENCES cad_object ON DELETE CASCADE, cost_name text NOT NULL, value double precision NOT NULL, formula text NOT NULL DEFAULT '', auto boolean NOT NULL, UNIQUE (object_id, cost_name));

-- Katalog der Norm: Ebene 1 Grobelement ... 6 Elementart; Preise der Varianten; Regeln
CREATE TABLE cost_element (id serial PRIMARY KEY, norm_id integer NOT NULL REFERENCES norm, name text NOT NULL, level integer NOT NULL, bezeichnung text NOT NULL,
  einheit text NOT NULL DEFAULT '', beschreibung text, haupt integer NOT NULL DEFAULT 0, ref_preis double precision NOT NULL DEFAULT 0, UNIQUE (norm_id, name));
CREATE TABLE cost_price (variant_id integer REFERENCES cad_variant ON DELETE CASCADE, cost_element_id integer REFERENCES cost_element ON DELETE CASCADE, preis double precision NOT NULL, PRIMARY KEY (variant_id, cost_element_id));
CREATE TABLE cost_assign (id serial PRIMARY KEY, norm_id integer NOT NULL REFERENCES norm, cost_name text NOT NULL, object_kind_id integer NOT NULL, value_kind_id integer NOT NULL,
  formula text NOT NULL, conditions text NOT NULL DEFAULT '', craft_id integer NOT NULL DEFAULT 0, prio integer NOT NULL DEFAULT 0);

-- Materialien: Oberbegriffe (parent_id leer) und ihre Synonyme
CREATE TABLE subst_value (id serial PRIMARY KEY, norm_id integer NOT NULL REFERENCES norm, attribute_id integer NOT NULL, value text NOT NULL, parent_id integer REFERENCES subst_value ON DELETE CASCADE);

-- NPK-Texte je Hauptposition; übrige Abschnitte des Stammdaten-Imports
CREATE TABLE npk_text (id serial PRIMARY KEY, norm_id integer NOT NULL REFERENCES norm, haupt integer NOT NULL, unter integer NOT NULL, npk_kap integer NOT NULL, einheit text NOT NULL, text text NOT NULL);
CREATE TABLE stamm_data (norm_id integer NOT NULL REFERENCES norm, section text NOT NULL, line_no integer NOT NULL, data text NOT NULL);

-- Grunddaten
INSERT INTO norm VALUES (1, 'eBKP-H');

INSERT INTO object_kind VALUES (1, 'Wand', true), (2, 'Decke', true), (3, 'Fenster', true), (4, 'Raum', false);
INSERT INTO value_kind VALUES (1, 'Fläche'), (2, 'Länge'), (3, 'Volumen'), (4, 'Anzahl'), (5, 'Dicke');
INSERT INTO attribute VALUES (1, 'Material'), (2, 'Tragend'), (3, 'Lage');
INSERT INTO object_kind_value VALUES (1, 1), (1, 2), (1, 3), (1, 5), (2, 1), (2, 3), (2, 5), (3, 1), (3, 4), (4, 1), (4, 3);
INSERT INTO object_kind_attribute VALUES (1, 1), (1, 2), (1, 3), (2, 1), (3, 1), (4, 1);
INSERT INTO predefined_value VALUES (2, 'ja'), (2, 'nein'), (3, 'innen'), (3, 'außen');
INSERT INTO craft VALUES (0, '-'), (1, 'Maurer'), (2, 'Baumeister');

INSERT INTO cost_element (norm_id, name, level, bezeichnung, einheit, beschreibung, haupt, ref_preis) VALUES
  (1, 'C', 1, 'Konstruktion Gebäude', '', NULL, 0, 0),
  (1, 'C2', 2, 'Wandkonstruktion', '', NULL, 0, 0),
  (1, 'C2.01', 3, 'Außenwandkonstruktion', 'm2', 'Tragende und nichttragende Außenwände', 0, 0),
  (1, 'C2.0101', 4, 'Außenwand tragend', 'm2', NULL, 0, 0),
  (1, 'C2.010101', 5, 'Mauerwerk', 'm2', NULL, 0, 0),
  (1, 'C2.01010101', 6, 'Backstein 17.5 cm', 'm2', 'Mauerwerk aus Backstein, 17.5 cm', 311, 145),
  (1, 'C2.01010102', 6, 'Beton 20 cm', 'm2', 'Stahlbetonwand, 20 cm', 241, 180),
  (1, 'C2.02', 3, 'Innenwandkonstruktion', 'm2', NULL, 0, 0),
  (1, 'C2.0201', 4, 'Innenwand tragend', 'm2', NULL, 0, 0),
  (1, 'C2.020101', 5, 'Mauerwerk', 'm2', NULL, 0, 0),
  (1, 'C2.02010101', 6, 'Kalksandstein 15 cm', 'm2', 'Mauerwerk aus Kalksandstein, 15 cm', 314, 120),
  (1, 'C4', 2, 'Deckenkonstruktion', '', NULL, 0, 0),
  (1, 'C4.01', 3, 'Geschossdecke', 'm2', NULL, 0, 0),
  (1, 'C4.0101', 4, 'Decke Ortbeton', 'm2', NULL, 0, 0),
  (1, 'C4.010101', 5, 'Stahlbeton', 'm2', NULL, 0, 0),
  (1, 'C4.01010101', 6, 'Betondecke 25 cm', 'm2', 'Stahlbetondecke, 25 cm', 241, 210),
  (1, 'E', 1, 'Äußere Wandbekleidung Gebäude', '', NULL, 0, 0),
  (1, 'E3', 2, 'Fenster, Außentüren', '', NULL, 0, 0),
  (1, 'E3.01', 3, 'Fenster', 'Stk', NULL, 0, 0),
  (1, 'E3.0101', 4, 'Fenster Holz-Metall', 'Stk', NULL, 0, 850);

-- Regeln in Datenbankform: &Wertart, $Attribut
INSERT INTO cost_assign (norm_id, cost_name, object_kind_id, value_kind_id, formula, conditions, craft_id, prio) VALUES
  (1, 'C2.01010101', 1, 1, '&1', '$1 = "Backstein" AND $3 = "außen"', 0, 1),
  (1, 'C2.01010102', 1, 1, '&1', '$1 = "Beton" AND $3 = "außen"', 0, 1),
  (1, 'C2.02010101', 1, 1, '&1', '$3 = "innen"', 0, 1),
  (1, 'C4.01010101', 2, 1, '&1', '', 0, 1),
  (1, 'E3.0101', 3, 4, '&4', '', 0, 1);

INSERT INTO subst_value (id, norm_id, attribute_id, value, parent_id) VALUES
  (1, 1, 1, 'Beton', NULL), (2, 1, 1, 'Stahlbeton', 1), (3, 1, 1, 'Ortbeton', 1),
  (4, 1, 1, 'Backstein', NULL), (5, 1, 1, 'Ziegel', 4),
  (6, 1, 1, 'Kalksandstein', NULL), (7, 1, 1, 'KS', 6);
SELECT setval('subst_value_id_seq', 7);

INSERT INTO npk_text (norm_id, haupt, unter, npk_kap, einheit, text) VALUES
  (1, 311, 1, 314, 'm2', E'Mauerwerk aus Backstein-\nen, Wandstärke 17.5 cm.\nMörtel nach Wahl des Unternehmers.'),
  (1, 311, 2, 314, 'm2', E'Mauerwerk aus Backstein,\nsichtbar bleibend.'),
  (1, 241, 1, 241, 'm3', E'Ortbeton für Wände und\nDecken, Festigkeitsklasse C25/30.'),
  (1, 314, 1, 314, 'm2', E'Mauerwerk aus Kalksand-\nstein, Wandstärke 15 cm.');
