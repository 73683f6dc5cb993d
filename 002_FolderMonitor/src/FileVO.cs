/*
 * Wraps a caller-supplied string dictionary and exposes a fixed set of keys as string properties.
 * Getters return null when a key is absent, and setters write straight into that same dictionary,
 * so any other holder of it sees the change. A stored null value also reads back as null, so it
 * looks the same as a missing key.
 */
using System.Collections.Generic;


namespace FolderMonitor
{
    public class FileVO
    {
        /// <summary>
        /// Shared with whoever built it; the constructor keeps the reference rather than a copy,
        /// and no member checks it for null.
        /// </summary>
        protected Dictionary<string, string> _obj;
        
        public FileVO(Dictionary<string, string> obj)
        {
            _obj = obj;
        }

        public string id
        {
            get
            {
                if (!_obj.ContainsKey("id"))
                {
                    return null;
                }
                return _obj["id"];
            }
            set {
                // Remove-then-Add leaves exactly one "id" entry, the same result as the indexer
                // assignment used by type, name, path, oldPath and action.
                if (_obj.ContainsKey("id"))
                {
                    _obj.Remove("id");
                }
                _obj.Add("id", value);
            }
        }

        public string type
        {
            get
            {
                if (!_obj.ContainsKey("type"))
                {
                    return null;
                }
                return _obj["type"];
            }
            set {
                _obj["type"] = value;
            }
        }

        public string name
        {
            get
            {
                if (!_obj.ContainsKey("name"))
                {
                    return null;
                }
                return _obj["name"];
            }
            set {
                _obj["name"] = value;
            }
        }

        public string path
        {
            get
            {
                if (!_obj.ContainsKey("path"))
                {
                    return null;
                }
                return _obj["path"];
            }
            set {
                _obj["path"] = value;
            }
        }

        /// <summary>
        /// Backed by the lowercase key "oldpath", unlike the camel-case property name, so
        /// dictionaries filled from outside must use that spelling.
        /// </summary>
        public string oldPath
        {
            get
            {
                if (!_obj.ContainsKey("oldpath"))
                {
                    return null;
                }
                return _obj["oldpath"];
            }
            set {
                _obj["oldpath"] = value;
            }
        }

        public string action
        {
            get
            {
                if (!_obj.ContainsKey("action"))
                {
                    return null;
                }
                return _obj["action"];
            }
            set {
                _obj["action"] = value;
            }
        }

        public string modified
        {
            get
            {
                if (!_obj.ContainsKey("modified"))
                {
                    return null;
                }
                return _obj["modified"];
            }
            set {
                if (_obj.ContainsKey("modified"))
                {
                    _obj.Remove("modified");
                }
                _obj.Add("modified", value);
            }
        }

        public string created
        {
            get
            {
                if (!_obj.ContainsKey("created"))
                {
                    return null;
                }
                return _obj["created"];
            }
            set {
                if (_obj.ContainsKey("created"))
                {
                    _obj.Remove("created");
                }
                _obj.Add("created", value);
            }
        }

        /// <summary>
        /// Size is kept as text; nothing here parses or validates it as a number.
        /// </summary>
        public string size
        {
            get
            {
                if (!_obj.ContainsKey("size"))
                {
                    return null;
                }
                return _obj["size"];
            }
            set {
                if (_obj.ContainsKey("size"))
                {
                    _obj.Remove("size");
                }
                _obj.Add("size", value);
            }
        }

    }
    
}
