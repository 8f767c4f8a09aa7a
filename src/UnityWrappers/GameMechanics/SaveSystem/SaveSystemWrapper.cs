/*
 * Saves the scene's ISaveble objects to a JSON file under Application.persistentDataPath and loads
 * them back, with F5 to save and F6 to load. Awake builds the file path and locates an
 * ItemDatabase; Start collects the saveable objects, including inactive ones, and can load at
 * once. Saving records each object's name, active flag, position, health, and item IDs with
 * quantities. Loading matches saved entries to scene objects by name, restores position and active
 * state, and rebuilds inventories through SavebleObjectComponent, using the database to turn IDs
 * back into items.
 */
using UnityEngine;
using System.IO;
using Core.Interfaces;
using Core.Models;
using System.Linq;
using System.Collections.Generic;

namespace UnityWrappers.GameMechanics.SaveSystem
{
    public class SaveSystemWrapper : MonoBehaviour
    {
        [Header("Настройки сохранения")]
        [SerializeField] private string _saveFileName = "savegame.json";
        /// <summary>
        /// When set, Start loads right after collecting the objects.
        /// </summary>
        [SerializeField] private bool _autoLoadOnStart = false;
        [SerializeField] private ItemDatabase _itemDatabase;

        /// <summary>
        /// Filled in Start and rebuilt at the start of each load.
        /// </summary>
        private List<ISaveble> _saveableObjects;
        private string _savePath;

        private void Awake()
        {
            _savePath = Path.Combine(Application.persistentDataPath, _saveFileName);
            ValidateItemDatabase();
        }

        private void Start()
        {
            FindAllSaveableObjects();

            if (_autoLoadOnStart)
            {
                LoadGame();
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.F5))
            {
                SaveGame();
            }

            if (Input.GetKeyDown(KeyCode.F6))
            {
                LoadGame();
            }
        }

        /// <summary>
        /// Searches in order: the inspector field, then a Resources asset named ItemDatabase, then
        /// the first loaded ItemDatabase of any origin. If all of them fail, it logs an error, and
        /// later loads restore positions but not items.
        /// </summary>
        private void ValidateItemDatabase()
        {
            if (_itemDatabase == null)
            {
                Debug.LogWarning("ItemDatabase не назначен. Поиск в ресурсах...");
                _itemDatabase = Resources.Load<ItemDatabase>("ItemDatabase");

                if (_itemDatabase == null)
                {
                    // FindObjectsOfTypeAll also returns assets already loaded in memory, and which
                    // one comes first is not defined.
                    var allDatabases = Resources.FindObjectsOfTypeAll<ItemDatabase>();
                    if (allDatabases != null && allDatabases.Length > 0)
                    {
                        _itemDatabase = allDatabases[0];
                    }
                }

                if (_itemDatabase == null)
                {
                    Debug.LogError("ItemDatabase не найден! Создайте ItemDatabase и назначьте его в инспекторе.");
                }
            }
        }


        private void FindAllSaveableObjects()
        {
            // includeInactive true keeps deactivated objects in the list, so an object saved as
            // inactive can still be found and reactivated on load.
            _saveableObjects = FindObjectsOfType<MonoBehaviour>(true)
                .OfType<ISaveble>()
                .ToList();

            Debug.Log($"Найдено сохраняемых объектов: {_saveableObjects.Count}");
        }

        /// <summary>
        /// Writes a full snapshot each call and overwrites the previous file. Any exception,
        /// including a null object list when called before Start, is logged, and because the file
        /// is written only after all data is built, no partial save is left.
        /// </summary>
        public void SaveGame()
        {
            try
            {
                var saveData = new GameSaveData();

                foreach (var saveableObj in _saveableObjects)
                {
                    if (saveableObj != null)
                    {
                        var objData = new ObjectSaveData
                        {
                            Name = saveableObj.NameEntity,
                            IsActive = saveableObj.IsActive,
                            PositionX = saveableObj.Position.x,
                            PositionY = saveableObj.Position.y,
                            PositionZ = saveableObj.Position.z,
                            Health = saveableObj.Health
                        };

                        if (saveableObj.Items != null)
                        {
                            foreach (var item in saveableObj.Items)
                            {
                                // Entries without an ItemSO are dropped; ItemName is only for
                                // reading the file, since loading looks items up by ItemId alone.
                                if (item?.Data != null)
                                {
                                    objData.Items.Add(new ItemSaveData
                                    {
                                        ItemId = item.Data.ID,
                                        ItemName = item.Data.Name,
                                        Quantity = item.Quantity
                                    });
                                }
                            }
                        }

                        saveData.ObjectsData.Add(objData);

                        Debug.Log($"Сохранен объект: {objData.Name} с {objData.Items.Count} предметами");
                    }
                }

                // true asks for indented, human-readable JSON.
                string json = JsonUtility.ToJson(saveData, true);
                File.WriteAllText(_savePath, json);

                Debug.Log($"Игра сохранена в: {_savePath}");
                Debug.Log($"Сохранено объектов: {saveData.ObjectsData.Count}");
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"Ошибка при сохранении: {ex.Message}");
            }
        }

        /// <summary>
        /// Errors are contained at two levels: a bad file or parse stops the whole load, while an
        /// error on one object is logged and the rest continue.
        /// </summary>
        public void LoadGame()
        {
            try
            {
                if (!File.Exists(_savePath))
                {
                    Debug.LogWarning("Файл сохранения не найден");
                    return;
                }

                string json = File.ReadAllText(_savePath);
                var saveData = JsonUtility.FromJson<GameSaveData>(json);

                if (saveData?.ObjectsData == null)
                {
                    Debug.LogError("Не удалось десериализовать данные сохранения");
                    return;
                }

                // Rescans so that objects created since Start are matched too.
                FindAllSaveableObjects();

                foreach (var savedObject in saveData.ObjectsData)
                {
                    if (savedObject == null) continue;

                    // Matched by GameObject name; if names repeat, every matching saved entry is
                    // applied to the first object found.
                    var saveableObj = _saveableObjects.FirstOrDefault(obj =>
                        obj.NameEntity == savedObject.Name);

                    if (saveableObj != null)
                    {
                        try
                        {
                            if (saveableObj is MonoBehaviour mb)
                            {
                                mb.transform.position = new Vector3(
                                    savedObject.PositionX,
                                    savedObject.PositionY,
                                    savedObject.PositionZ);

                                mb.gameObject.SetActive(savedObject.IsActive);

                                Debug.Log($"Загружена позиция для {savedObject.Name}: ({savedObject.PositionX}, {savedObject.PositionY}, {savedObject.PositionZ})");
                            }

                            // Inventories are rebuilt only when the save holds at least one item;
                            // an empty saved list leaves the current inventory as it is.
                            if (savedObject.Items != null && savedObject.Items.Count > 0)
                            {
                                // Проверяем тип и вызываем RestoreItems
                                var savebleComponent = saveableObj as SavebleObjectComponent;
                                // Other ISaveble types get their position and active state back,
                                // but no items.
                                if (savebleComponent != null)
                                {
                                    if (_itemDatabase != null)
                                    {
                                        savebleComponent.RestoreItems(savedObject.Items, _itemDatabase);
                                    }
                                    else
                                    {
                                        Debug.LogError($"ItemDatabase = null! Не могу восстановить предметы для {savedObject.Name}");
                                    }
                                }
                                else
                                {
                                    Debug.LogWarning($"Объект {savedObject.Name} не является SavebleObjectComponent, не могу восстановить предметы");
                                }
                            }


                        }
                        catch (System.Exception ex)
                        {
                            Debug.LogError($"Ошибка при загрузке объекта {savedObject.Name}: {ex.Message}");
                        }
                    }
                    else
                    {
                        Debug.LogWarning($"Объект {savedObject.Name} не найден в сцене");
                    }
                }

                Debug.Log($"Игра загружена из: {_savePath}");
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"Ошибка при загрузке: {ex.Message}");
            }
        }

        /// <summary>
        /// Removes the save file if there is one; otherwise does nothing.
        /// </summary>
        public void DeleteSave()
        {
            if (File.Exists(_savePath))
            {
                File.Delete(_savePath);
                Debug.Log("Сохранение удалено");
            }
        }


    }
}
