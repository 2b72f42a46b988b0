-- Tables and columns that the jobs read, in SQLite's syntax with SQL Server's type names;
-- text compares without regard to case, as under SQL Server's default collation.
create table devises (nom char(3) collate nocase, cours float, dec int);
create table STOCK (s_id char(20) collate nocase, lib varchar(60) collate nocase);
create table PARAMSMEMO (type char(10) collate nocase, valeur text collate nocase);
create table FILES (filepath varchar(254) collate nocase, filename varchar(254) collate nocase, filecontent varbinary, modif datetime);
create table USERS (id char(10) collate nocase, nom varchar(40) collate nocase, cashierid char(10) collate nocase, penguin_bundles text collate nocase);
create table HOLIDAYS (date datetime);
create table PIEDS_V (id char(10) collate nocase, boncadeau text collate nocase, penguinpayterm text collate nocase);
create table LIGNES_V (id char(10) collate nocase, idboncadpayterm char(20) collate nocase, tot_net_ti float, dateboncadeaupayterm datetime);
create table HISCAISS (idboncadpayterm char(20) collate nocase, solde float);
create table OPTIONS (type char(10) collate nocase, valeur varchar(100) collate nocase, stem char(20) collate nocase,
  libelle_f varchar(60), libelle_n varchar(60), libelle_e varchar(60), libelle_d varchar(60));
create table PENGUIN_PAYMENTS (id uniqueidentifier collate nocase, result text);
create table PENGUIN_SIGNATURES (id uniqueidentifier collate nocase, result varbinary);
create table PENGUIN_PLAYERS (id varchar(200) collate nocase, id_user char(10) collate nocase, config varchar(20) collate nocase, provider varchar(20) collate nocase);
create table PENGUIN_BUNDLES (id uniqueidentifier collate nocase, type char(10) collate nocase, titre varchar(100) collate nocase);
