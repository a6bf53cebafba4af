-- One customer with two versions, loaded after src/DataAccessLayer/Schema.sql.
INSERT INTO Customers VALUES ('DEMO-0001', 'LiveUpdate Demo', '2026-01-05', '2099-12-31', 0, 0);
INSERT INTO Versions VALUES (1, 'DEMO-0001', 1, '2026-02-01', 'First release', 1), (2, 'DEMO-0001', 2, '2026-03-01', 'Second release', 1);
INSERT INTO VersionItems VALUES (NULL, 1, 1, 'bin', X'4D5A01', 'demo.exe', 0, 1, 1, 0, 0, 0, 0, 3),
	(NULL, 1, 0, 'doc', X'6869', 'readme.txt', 0, 1, 0, 0, 0, 0, 0, 2),
	(NULL, 2, 1, 'bin', X'4D5A02', 'demo.exe', 0, 1, 1, 0, 0, 0, 0, 3);
