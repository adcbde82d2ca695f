#!/usr/bin/env python3
"""Makes Bible.sqlite3: the tables of the Bible database, no translation, and the chapter and
verse rows of the versification file given (each line: book number, OSIS id, verse counts).
Usage: make_bible.py ../../../shared/kjv-verses.txt"""
import os, sqlite3, sys

SCHEMA = """
CREATE TABLE [translation] ([_id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL UNIQUE,
  [name] TEXT NOT NULL UNIQUE, [abbrev] TEXT NOT NULL UNIQUE, [info] TEXT,
  [osis_url] TEXT NOT NULL UNIQUE, [pick_time] INTEGER DEFAULT 0);
CREATE TABLE [book] ([_id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL UNIQUE,
  [translation_id] INTEGER NOT NULL, [number] INTEGER NOT NULL, [name] TEXT NOT NULL,
  FOREIGN KEY(translation_id) REFERENCES translation(_id));
CREATE TABLE [chapter] ([_id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL UNIQUE,
  [book_number] INTEGER NOT NULL, [number] INTEGER NOT NULL);
CREATE TABLE [verse] ([_id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL UNIQUE,
  [chapter_id] INTEGER NOT NULL, [number] INTEGER NOT NULL,
  FOREIGN KEY(chapter_id) REFERENCES chapter(_id));
CREATE TABLE [text] ( [_id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL UNIQUE, [verse_id] INTEGER NOT NULL,
  [translation_id] INTEGER NOT NULL, [text] TEXT, FOREIGN KEY(verse_id) REFERENCES verse(_id),
  FOREIGN KEY(translation_id) REFERENCES translation(_id));
CREATE INDEX [chapter_book] ON [chapter] ([book_number], [number]);
CREATE INDEX [verse_chapter] ON [verse] ([chapter_id], [number]);
CREATE INDEX [text_verse] ON [text] ([translation_id], [verse_id]);
CREATE INDEX [book_translation] ON [book] ([translation_id], [number]);
"""

out = os.path.join(os.path.dirname(os.path.abspath(__file__)), "Bible.sqlite3")
if os.path.exists(out):
    os.remove(out)
db = sqlite3.connect(out)
db.executescript(SCHEMA)
for line in open(sys.argv[1]):
    fields = line.split()
    book = int(fields[0])
    for chapter, verses in enumerate(fields[2:], 1):
        chapter_id = db.execute("INSERT INTO chapter (book_number, number) VALUES (?, ?)",
                                (book, chapter)).lastrowid
        db.executemany("INSERT INTO verse (chapter_id, number) VALUES (?, ?)",
                       [(chapter_id, v) for v in range(1, int(verses) + 1)])
db.commit()
db.execute("VACUUM")
db.close()
