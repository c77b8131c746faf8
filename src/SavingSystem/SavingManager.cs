/*
 * Keeps one save holder and a set of per-world files under Unity's persistent data path, all
 * written as BSON through Newtonsoft.Json. A singleton is built on first access, and its
 * constructor either loads the holder file or creates a new one. The world create, save and remove
 * methods first write or delete the world file. They then update the holder's world list and call
 * Save, which rewrites the holder file. Both loaders try raw BSON first and, on any exception,
 * reread the file as base64 text that decodes to BSON.
 */
using System;
using Newtonsoft.Json;
using System.IO;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json.Bson;

namespace Fennolix.SavingSystem
{
    public class SavingManager
    {
        private static readonly string FileExtension = ".wld";
        /// <summary>
        /// The holder file sits directly in the persistent data folder, while world files go into
        /// the Worlds subfolder with the same extension.
        /// </summary>
        private static readonly string SavesPath = Application.persistentDataPath + "/save_file.wld";
        private static readonly string WorldsPath = "Worlds";

        private static SavingManager _instance;
        private SaveHolderData _saveHolderData;

        /// <summary>
        /// Being private, the constructor runs only through Instance, and it leaves _saveHolderData
        /// set by either branch.
        /// </summary>
        private SavingManager()
        {
            if(File.Exists(SavesPath))
                LoadSaveFile();
            else
                CreateSaveFile();
        }

        /// <summary>
        /// A plain null check creates the object on first access, and every later call returns that
        /// same object.
        /// </summary>
        public static SavingManager Instance => _instance ?? (_instance = new SavingManager());

        public SaveHolderData SaveData
        {
            get => _saveHolderData;
            set => _saveHolderData = value;
        }

        //-------------------------
        // METHODS

        // WORLD METHODS
        public void LoadWorldFile(string worldName)
        {
            // The path is persistentDataPath/Worlds/<worldName>.wld, and a missing file throws
            // here, outside the try.
            var result = File.ReadAllBytes(Application.persistentDataPath + "/" + WorldsPath + "/" + worldName + FileExtension);
            var memStream = new MemoryStream(result);

            var serializer = new JsonSerializer();

            // If BSON reading fails, the catch reads the same file as text and decodes it from
            // base64, and any exception thrown there propagates to the caller.
            try
            {
                using(var bsonReader = new BsonReader(memStream))
                    SaveData.CurrentWorld = serializer.Deserialize<World>(bsonReader);

                Debug.Log("It's done!");
            }
            catch (Exception)
            {
                var file = new StreamReader(Application.persistentDataPath + "/" + WorldsPath + "/" + worldName + FileExtension);
                var base64Text = file.ReadToEnd();
                file.Close();

                result = Convert.FromBase64String(base64Text);
                memStream = new MemoryStream(result);

                using(var bsonReader = new BsonReader(memStream))
                    SaveData.CurrentWorld = serializer.Deserialize<World>(bsonReader);
                
                Debug.Log("It's not done!");
            }
        }

        private void LoadSaveFile()
        {
            var result = File.ReadAllBytes(SavesPath);
            var memStream = new MemoryStream(result);

            var serializer = new JsonSerializer();

            try
            {
                // This uses the same BSON-then-base64 fallback as LoadWorldFile, but it fills the
                // holder instead of CurrentWorld.
                using(var bsonReader = new BsonReader(memStream))
                    _saveHolderData = serializer.Deserialize<SaveHolderData>(bsonReader);
            }
            catch (Exception)
            {
                var file = new StreamReader(SavesPath);
                var base64Text = file.ReadToEnd();
                file.Close();

                result = Convert.FromBase64String(base64Text);
                memStream = new MemoryStream(result);

                using(var bsonReader = new BsonReader(memStream))
                    _saveHolderData = serializer.Deserialize<SaveHolderData>(bsonReader);
            }
        }

        /// <summary>
        /// Serializes the world to a file named after world.Name, registers a WorldInfo that starts
        /// at Day 1, and persists the holder.
        /// </summary>
        public void CreateWorldFile(World world)
        {
            if (!Directory.Exists(Application.persistentDataPath + "/" + WorldsPath))
                Directory.CreateDirectory(Application.persistentDataPath + "/" + WorldsPath);

            var memStream = new MemoryStream();
            using(var bsonWriter = new BsonWriter(memStream))
            {
                var serializer = new JsonSerializer();
                // Ignore skips any property that would point back to an object already being
                // serialized, so a cyclic object graph is written without throwing.
                serializer.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                serializer.Serialize(bsonWriter, world);
            }
            // ToArray runs after the writer's disposal has flushed the BSON, and
            // MemoryStream.ToArray still works on a closed stream.
            File.WriteAllBytes(Application.persistentDataPath + "/" + WorldsPath + "/" + world.Name + FileExtension, memStream.ToArray());

            SaveData.WorldsInfo.Add(new WorldInfo()
            {
                Name = world.Name,
                Version = world.Version,
                Day = 1
            });

            Save();
        }

        public void SaveWorldFile(World world)
        {
            if (!Directory.Exists(Application.persistentDataPath + "/" + WorldsPath))
                Directory.CreateDirectory(Application.persistentDataPath + "/" + WorldsPath);

            var memStream = new MemoryStream();
            using(var bsonWriter = new BsonWriter(memStream))
            {
                var serializer = new JsonSerializer();
                serializer.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                serializer.Serialize(bsonWriter, world);
            }
            File.WriteAllBytes(Application.persistentDataPath + "/" + WorldsPath + "/" + world.Name + FileExtension, memStream.ToArray());

            // Upper-casing both sides makes the match case-insensitive, so "Forest" finds an entry
            // stored as "FOREST", and when nothing matches FirstOrDefault yields the default
            // value.
            var currentWorldInfo = SaveData.WorldsInfo.FirstOrDefault(x => x.Name.ToUpper() == world.Name.ToUpper());
            currentWorldInfo.Day = world.Day;

            Save();
        }

        public void RemoveWorldFile(string worldName)
        {
            // The file path is built from the stored entry's name, so the stored casing is used
            // rather than the casing of the argument.
            var currentWorldInfo = SaveData.WorldsInfo.FirstOrDefault(x => x.Name.ToUpper() == worldName.ToUpper());
            Debug.Log($"Path: {Application.persistentDataPath + "/" + WorldsPath + "/" + currentWorldInfo.Name + FileExtension}");

            if(File.Exists(Application.persistentDataPath + "/" + WorldsPath + "/" + currentWorldInfo.Name + FileExtension))
                File.Delete(Application.persistentDataPath + "/" + WorldsPath + "/" + currentWorldInfo.Name + FileExtension);
            // The entry is removed from the list even when no file existed on disk.
            SaveData.WorldsInfo.Remove(currentWorldInfo);

            Save();
        }

        //-------------------------
        // SAVE FILE METHODS
        private void CreateSaveFile()
        {
            // JSON text is written first, and the Save call below immediately overwrites it with
            // BSON, so the file ends up in BSON.
            var saveObj = new SaveHolderData();
            _saveHolderData = saveObj;
            var json = JsonConvert.SerializeObject(saveObj);
            StreamWriter writer = new StreamWriter(SavesPath, false);

            writer.WriteLine(json);
            writer.Close();

            Save();
        }

        /// <summary>
        /// Serializes the whole holder to BSON and replaces the holder file with a single
        /// WriteAllBytes call.
        /// </summary>
        public void Save()
        {
            var memStream = new MemoryStream();
            using(var bsonWriter = new BsonWriter(memStream))
            {
                var serializer = new JsonSerializer();
                serializer.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                serializer.Serialize(bsonWriter, _saveHolderData);
            }
            File.WriteAllBytes(SavesPath, memStream.ToArray());
            Debug.Log("Saved!");
        }
    }
}
