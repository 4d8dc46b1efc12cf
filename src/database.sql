-- Key dictionary and lyric library read by DataLogic. The build turns this file into database.db.
-- KeyId is the semitone 0-11 (enum MusicKeys), PitchId the letter 1-7 (enum PitchNames: C=1 ... B=7),
-- Type 1 sharp, 2 flat, 3 none (enum MusicKeyType). Names put the sign first: "#C", "bE".

CREATE TABLE `Dict_Keys` (
    `Id` INTEGER PRIMARY KEY,
    `KeyId` INTEGER NOT NULL,
    `PitchId` INTEGER NOT NULL,
    `Name` TEXT NOT NULL,
    `IsDefault` INTEGER NOT NULL DEFAULT 0
);

-- One row a way of writing a key; MatchString is lowercase.
CREATE TABLE `Dict_KeysMatch` (
    `KeyId` INTEGER NOT NULL,
    `Type` INTEGER NOT NULL,
    `PitchId` INTEGER NOT NULL,
    `MatchString` TEXT NOT NULL UNIQUE
);

CREATE TABLE `SharpPitchNames` (
    `KeyId` INTEGER NOT NULL,
    `PitchId` INTEGER NOT NULL,
    `Name` TEXT NOT NULL
);

CREATE TABLE `MarkDownPitchNames` (
    `KeyId` INTEGER NOT NULL,
    `PitchId` INTEGER NOT NULL,
    `Name` TEXT NOT NULL
);

CREATE TABLE `Lcis` (
    `FileName` TEXT NOT NULL UNIQUE,
    `Artists` TEXT,
    `SongName` TEXT
);

-- Each KeyId has one default key, named as MusicKeyConverter.KeyToString names it.
INSERT INTO `Dict_Keys` (`Id`, `KeyId`, `PitchId`, `Name`, `IsDefault`) VALUES
    (1, 0, 1, 'C', 1),
    (2, 1, 1, '#C', 1),
    (3, 1, 2, 'bD', 0),
    (4, 2, 2, 'D', 1),
    (5, 3, 3, 'bE', 1),
    (6, 4, 3, 'E', 1),
    (7, 5, 4, 'F', 1),
    (8, 6, 4, '#F', 1),
    (9, 6, 5, 'bG', 0),
    (10, 7, 5, 'G', 1),
    (11, 8, 6, 'bA', 1),
    (12, 9, 6, 'A', 1),
    (13, 10, 7, 'bB', 1),
    (14, 11, 7, 'B', 1);

INSERT INTO `Dict_KeysMatch` (`KeyId`, `Type`, `PitchId`, `MatchString`) VALUES
    (0, 3, 1, 'c'),
    (2, 3, 2, 'd'),
    (4, 3, 3, 'e'),
    (5, 3, 4, 'f'),
    (7, 3, 5, 'g'),
    (9, 3, 6, 'a'),
    (11, 3, 7, 'b'),
    (1, 1, 1, '#c'), (1, 1, 1, 'c#'),
    (3, 1, 2, '#d'), (3, 1, 2, 'd#'),
    (5, 1, 3, '#e'), (5, 1, 3, 'e#'),
    (6, 1, 4, '#f'), (6, 1, 4, 'f#'),
    (8, 1, 5, '#g'), (8, 1, 5, 'g#'),
    (10, 1, 6, '#a'), (10, 1, 6, 'a#'),
    (0, 1, 7, '#b'), (0, 1, 7, 'b#'),
    (11, 2, 1, 'bc'), (11, 2, 1, 'cb'),
    (1, 2, 2, 'bd'), (1, 2, 2, 'db'),
    (3, 2, 3, 'be'), (3, 2, 3, 'eb'),
    (4, 2, 4, 'bf'), (4, 2, 4, 'fb'),
    (6, 2, 5, 'bg'), (6, 2, 5, 'gb'),
    (8, 2, 6, 'ba'), (8, 2, 6, 'ab'),
    (10, 2, 7, 'bb');

INSERT INTO `SharpPitchNames` (`KeyId`, `PitchId`, `Name`) VALUES
    (0, 1, 'C'), (1, 1, '#C'), (2, 2, 'D'), (3, 2, '#D'), (4, 3, 'E'), (5, 4, 'F'),
    (6, 4, '#F'), (7, 5, 'G'), (8, 5, '#G'), (9, 6, 'A'), (10, 6, '#A'), (11, 7, 'B'),
    (5, 3, '#E'), (0, 7, '#B');

INSERT INTO `MarkDownPitchNames` (`KeyId`, `PitchId`, `Name`) VALUES
    (0, 1, 'C'), (1, 2, 'bD'), (2, 2, 'D'), (3, 3, 'bE'), (4, 3, 'E'), (5, 4, 'F'),
    (6, 5, 'bG'), (7, 5, 'G'), (8, 6, 'bA'), (9, 6, 'A'), (10, 7, 'bB'), (11, 7, 'B'),
    (4, 4, 'bF'), (11, 1, 'bC');
