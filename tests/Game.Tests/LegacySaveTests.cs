/*
 * Builds an older-format save, a binary property list holding an NSKeyedArchiver archive, and
 * checks the first start: it takes over the open cars and statistics and writes them into the
 * game's own save, an existing own save is preferred over it, and unparsable bytes give a new
 * player. Archive keeps the flat $objects table, where entries refer to each other by UID index
 * and each class description is stored once and shared.
 */
using System.Collections.Generic;
using System.IO;
using Claunia.PropertyList;
using UnityEngine;
using Xunit;

/// <summary>The older version's save, a keyed archive in a binary plist, taken over at the first start.</summary>
public class LegacySaveTests : MatchTest
{
    /// <summary>Builds a keyed archive as NSKeyedArchiver writes it: a table of objects that refer to each other by index.</summary>
    class Archive
    {
        /// <summary>
        /// Index 0 holds $null, so the first added object gets UID 1.
        /// </summary>
        readonly NSArray _objects = new NSArray(new NSString("$null"));
        readonly Dictionary<string, UID> _classes = new Dictionary<string, UID>();

        public UID Add(NSObject value)
        {
            _objects.Add(value);
            // The UID is the new entry's index: the count after adding, less one.
            return new UID((ulong)(_objects.Count - 1));
        }

        public UID Object(string className, params object[] keysAndValues)
        {
            var dict = new NSDictionary();
            // Arguments alternate key and value; NSObject.Wrap turns a plain value such as an int
            // or bool into its plist type.
            for (int i = 0; i < keysAndValues.Length; i += 2)
                dict.Add((string)keysAndValues[i], NSObject.Wrap(keysAndValues[i + 1]));
            UID cls;
            // A class name is added once; later objects of the same class share its UID in $class.
            if (!_classes.TryGetValue(className, out cls))
            {
                var c = new NSDictionary();
                c.Add("$classname", className);
                _classes[className] = cls = Add(c);
            }
            dict.Add("$class", cls);
            return Add(dict);
        }

        public UID Collection(string className, string key, params NSObject[] items)
        {
            var refs = new NSArray();
            // Each item becomes its own entry, and the collection stores only their UIDs under the
            // given key.
            foreach (NSObject item in items) refs.Add(Add(item));
            return Object(className, key, refs);
        }

        public byte[] Bytes(UID root)
        {
            // The top-level dictionary names the archiver, version 100000, the root UID under
            // $top, and the object table.
            var top = new NSDictionary();
            top.Add("root", root);
            var archive = new NSDictionary();
            archive.Add("$archiver", "NSKeyedArchiver");
            archive.Add("$version", 100000);
            archive.Add("$top", top);
            archive.Add("$objects", _objects);
            return BinaryPropertyListWriter.WriteToArray(archive);
        }
    }

    string LegacyPath { get { return Path.Combine(SaveFolder, "PlayerData.plist"); } }

    void WriteLegacySave()
    {
        var a = new Archive();
        // Car 55, beyond a new player's 1 and 2, shows the unlocks were read from this file.
        UID cars = a.Collection("NSSet", "NS.objects", new NSNumber(1), new NSNumber(2), new NSNumber(55));
        UID stats = a.Object("Statistics", "gamesWon1PScore", 12, "helmetSmashed", 40);
        UID player = a.Object("PlayerDataObject", "openCarIds", cars, "statistics", stats, "FirstMatch", false);
        UID list = a.Object("NSArray", "NS.objects", new NSArray(player));
        // The root is an NSDictionary with one key, playerData, whose value is an NSArray holding
        // the PlayerDataObject.
        UID root = a.Object("NSDictionary", "NS.keys", new NSArray(a.Add(new NSString("playerData"))), "NS.objects", new NSArray(list));
        Directory.CreateDirectory(SaveFolder);
        File.WriteAllBytes(LegacyPath, a.Bytes(root));
    }

    [Fact]
    public void TheOlderVersionsSaveIsTakenOverWithItsUnlocks()
    {
        WriteLegacySave();
        Start("Menu");

        Assert.Equal(new[] { 1, 2, 55 }, Gm.PlayerData.openCarIds);
        Assert.Equal(12, Gm.PlayerData.statistics.gamesWon1PScore);
        Assert.Equal(new[] { 1, 2, 55 }, Saved().openCarIds);
        // The older save holds no helmets, so the taken-over save gets Gm.startHelmetIds.
        Assert.Equal(Gm.startHelmetIds, Saved().openHelmetIds);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheGamesOwnSaveWinsOverTheOlderOne()
    {
        Start("Menu");
        Gm.PlayerData.coins = 70;
        // The own save holds 70 coins before the older file is written beside it.
        Gm.SaveGame();
        WriteLegacySave();
        Restart("Menu");
        Assert.Equal(70, Gm.PlayerData.coins);
    }

    [Fact]
    public void AnUnreadableOlderSaveGivesANewPlayer()
    {
        Directory.CreateDirectory(SaveFolder);
        // The text starts like a binary plist but isn't one, so the start must fall back to a new
        // player with cars 1 and 2.
        File.WriteAllText(LegacyPath, "bplist00 not an archive");
        Start("Menu");
        Assert.Equal(0, Gm.PlayerData.coins);
        Assert.Equal(new[] { 1, 2 }, Gm.PlayerData.openCarIds);
        Assert.Empty(Player.Exceptions);
    }
}
