-- Databank Lantanex: de leden en ploegen van de club en de zeven stored procedures van de webservice.
-- Geschreven voor MariaDB, de databank achter de SQL Server-vervanger (stubs/sqlserver.py).
-- In een procedure gaat een parameter voor een kolom met dezelfde naam: kolommen krijgen een alias.
CREATE DATABASE Lantanex;
USE Lantanex;

CREATE TABLE ploegen
(
    ploegnaam VARCHAR(100) NOT NULL PRIMARY KEY
);

CREATE TABLE leden
(
    id INT AUTO_INCREMENT PRIMARY KEY,
    voornaam VARCHAR(100) NOT NULL,
    achternaam VARCHAR(100) NOT NULL,
    adres VARCHAR(200),
    postcode VARCHAR(20),
    functie VARCHAR(100),
    ploeg VARCHAR(100) NOT NULL,
    gebruikersnaam VARCHAR(100),
    wachtwoord VARCHAR(100),
    FOREIGN KEY (ploeg) REFERENCES ploegen (ploegnaam)
);

DELIMITER //

CREATE PROCEDURE HaalLedenOp()
BEGIN
    SELECT l.id, l.voornaam, l.achternaam, l.adres, l.postcode, l.functie, l.ploeg, l.gebruikersnaam FROM leden l;
END //

CREATE PROCEDURE VoegLidToe(Voornaam VARCHAR(100), Achternaam VARCHAR(100), Adres VARCHAR(200), Postcode VARCHAR(20), Functie VARCHAR(100), Ploeg VARCHAR(100))
BEGIN
    INSERT INTO leden (voornaam, achternaam, adres, postcode, functie, ploeg) VALUES (Voornaam, Achternaam, Adres, Postcode, Functie, Ploeg);
END //

CREATE PROCEDURE SelectTeamNaam()
BEGIN
    SELECT p.ploegnaam FROM ploegen p;
END //

CREATE PROCEDURE Login(Gebruikersnaam VARCHAR(100), Wachtwoord VARCHAR(100))
BEGIN
    SELECT l.id, l.voornaam, l.achternaam, l.adres, l.postcode, l.functie, l.ploeg, l.gebruikersnaam FROM leden l
    WHERE l.gebruikersnaam = Gebruikersnaam AND l.wachtwoord = Wachtwoord;
END //

CREATE PROCEDURE UpdateLeden(voornaam VARCHAR(100), naam VARCHAR(100), ploeg VARCHAR(100), gebruikersnaam VARCHAR(100), wachtwoord VARCHAR(100))
BEGIN
    UPDATE leden l SET l.ploeg = ploeg, l.gebruikersnaam = gebruikersnaam, l.wachtwoord = wachtwoord
    WHERE l.voornaam = voornaam AND l.achternaam = naam;
END //

CREATE PROCEDURE GegevensSpeler(ploegnaam VARCHAR(100))
BEGIN
    SELECT l.id, l.voornaam, l.achternaam, l.adres, l.postcode, l.functie, l.ploeg, l.gebruikersnaam FROM leden l
    WHERE l.ploeg = ploegnaam;
END //

CREATE PROCEDURE VoegPloegToe(Ploegnaam VARCHAR(100))
BEGIN
    INSERT INTO ploegen (ploegnaam) VALUES (Ploegnaam);
END //

DELIMITER ;
