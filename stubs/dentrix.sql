-- Stand-in for the Dentrix database: the tables FSEAT reads, with a few rows.
CREATE TABLE proccode (id INTEGER PRIMARY KEY, adacode VARCHAR(10), description VARCHAR(60));
CREATE TABLE fee (feesched INTEGER, proccodeid INTEGER, amount NUMERIC(10,2));
CREATE TABLE proclog (proccodeid INTEGER);
INSERT INTO proccode VALUES (1, 'D1110', 'Prophylaxis - adult'), (2, '00010', 'Initial oral examination'),
  (3, 'D0120', 'Periodic oral evaluation'), (4, 'D0274', 'Bitewings - four films');
INSERT INTO fee VALUES (1, 1, 80), (1, 2, 60), (1, 3, 45), (1, 4, 55.5), (2, 3, 52.25), (2, 1, 95), (2, 2, 70);
INSERT INTO proclog VALUES (1), (3), (3), (4), (1), (3);
