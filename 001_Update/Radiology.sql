CREATE TABLE Dict (
	Word1 TEXT,
	Word2 TEXT,
	Word3 TEXT,
	Word4 TEXT,
	Word5 TEXT,
	Word6 TEXT,
	Word7 TEXT,
	Word8 TEXT,
	Word9 TEXT,
	Word10 TEXT,
	Version TEXT
);
CREATE TABLE Version (
	Id INTEGER PRIMARY KEY AUTOINCREMENT,
	UpdateDate TEXT,
	Version TEXT
);
