-- Databázové schéma aplikační logiky integračního modulu (idempotentní).

-- Externí systémy (IXS)
CREATE TABLE IF NOT EXISTS int_ixs (
  ixs varchar(20) PRIMARY KEY,
  nazev varchar(100) NOT NULL DEFAULT '',
  aktivni boolean NOT NULL DEFAULT true,
  navesti varchar(30) UNIQUE,
  url varchar(200));

-- Vazby mezi interními a externími kódy
CREATE TABLE IF NOT EXISTS int_vazba (
  segment varchar(30),
  ixs varchar(41),
  id_interni varchar(50) NOT NULL,
  id_externi varchar(50),
  PRIMARY KEY (segment, ixs, id_externi));

-- Datová procedura DPGRIXSSET: nastaví IXS sezení podle návěští (faze), případně s kódem partnera
CREATE OR REPLACE FUNCTION dpgrixsset(a_navesti text, a_ext text) RETURNS text AS $$
DECLARE v_ixs text;
BEGIN
  SELECT ixs INTO v_ixs FROM int_ixs WHERE navesti = a_navesti;
  IF v_ixs IS NULL THEN
    RAISE EXCEPTION 'DPGRIXSSET: neznámé návěští %', a_navesti;
  END IF;
  IF coalesce(a_ext, '') <> '' THEN
    v_ixs := v_ixs || '.' || a_ext;
  END IF;
  PERFORM set_config('telvovio.ixs', v_ixs, false);
  RETURN v_ixs;
END $$ LANGUAGE plpgsql;

-- Registr PDP (inventarizace)
CREATE TABLE IF NOT EXISTS int_pdp (
  inv_cislo varchar(20) PRIMARY KEY,
  nazev varchar(100) NOT NULL,
  cena numeric(15,2),
  dat_inv date);

-- Databanking: pohyby na účtech, zůstatky a platební příkazy
CREATE TABLE IF NOT EXISTS db_pohyb (
  id varchar(40) PRIMARY KEY,
  rok int, ico varchar(12), ucs varchar(10), uus varchar(10),
  bu_vl varchar(30), sk_vl varchar(4),
  datum date, castka numeric(15,2), vs varchar(10), protiucet varchar(40), text varchar(140));

CREATE TABLE IF NOT EXISTS db_zustatek (
  rc varchar(11), ico varchar(12), ucet varchar(30), sk varchar(4), datum date,
  zustatek numeric(15,2),
  PRIMARY KEY (rc, ico, ucet, sk, datum));

-- zahranicni: false = tuzemský příkaz (ucet, banka), true = zahraniční (iban, bic); stav: pripraven, odeslan
CREATE TABLE IF NOT EXISTS db_prikaz (
  id serial PRIMARY KEY,
  rok int, ico varchar(12), ucs varchar(10), uus varchar(10),
  bu_vl varchar(30), sk_vl varchar(4),
  zahranicni boolean NOT NULL DEFAULT false,
  ucet varchar(30), banka varchar(4), iban varchar(34), bic varchar(11),
  castka numeric(15,2), mena varchar(3) NOT NULL DEFAULT 'CZK', vs varchar(10),
  stav varchar(10) NOT NULL DEFAULT 'pripraven',
  id_pozadavku int);
