/*
 * Carries binary command packets between this program and one tracked unit on a Wialon server,
 * using the server's HTTP ajax API. Opening the link logs in with a token and stores the session
 * id, which every later request appends as sid, and closing logs out. The unit id used by the item
 * requests is set only by WiaGetDeviceUid, so it has to succeed before the other device methods
 * can address the unit. SendPacketGetAnswer drives an exchange: it records the time of the unit's
 * latest message, writes the packet as text into a cmd_files file, asks the server to run the
 * "config" command on that file, then polls messages after the recorded time for a non-empty "cmd"
 * parameter. Failures return false or null, and the reason is left in LastError.
 */
using Newtonsoft.Json.Linq;
using SolteRex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace SolteRex
{
    /// <summary>
    /// A LinkBase module with no byte stream of its own. All traffic is a series of HTTPS POST
    /// requests whose whole payload is in the URL query string, and the state shared between calls
    /// is the session id, the unit id and the start time of the reply window.
    /// </summary>
    public class ProtoWia : LinkBase
    {
        /// <summary>
        /// An empty string means no session is open. WiaCheckIOPossibility refuses every device
        /// request while it is empty, and WiaLogout clears it whether or not the logout request
        /// succeeds.
        /// </summary>
        private string _wiaEid;             // wialon API session id
        /// <summary>
        /// This holds the text of items[0].id from the search in WiaGetDeviceUid. It is pasted
        /// without quotes into the params JSON of later requests as itemId or id, and it stays
        /// empty until that search succeeds.
        /// </summary>
        private string _wiaDevUid;          // Unique device ID in wialon
        /// <summary>
        /// Zero means no unit is chosen, and WiaCheckIOPossibility then rejects every device
        /// request. The decimal form of the value is the search mask for sys_unique_id and also
        /// names the exchange file, for example 12345 gives cmd_files/12345.cfg.
        /// </summary>
        private uint _destinationSerial;     // device serial number
        private string _authHost;           // wialon API host
        /// <summary>
        /// WiaLogin reads this token and pastes it as-is inside the token/login params JSON.
        /// </summary>
        private string _authToken;          // wialon API token
        private string _authName;           // wialon API user login
        private string _authPass;           // wialon API user password
        /// <summary>
        /// A time in Unix seconds. WiaDeviceGetLastEventTime sets it to the last message time plus
        /// one, and WiaDeviceRead uses it as timeFrom, so a last message at t=1474650861 makes the
        /// reply window start at 1474650862.
        /// </summary>
        private int _secEpochStart;         // последнее событие от устройства на сервере
        /// <summary>
        /// Set this before opening or sending, because a zero value makes WiaCheckIOPossibility
        /// fail every device request.
        /// </summary>
        public uint DestinationSerial
        {
            get
            {
                return _destinationSerial;
            }
            set
            {
                _destinationSerial = value;
            }
        }
        public string AuthHost
        {
            get
            {
                return _authHost;
            }
            set
            {
                _authHost = value;
            }
        }
        /// <summary>
        /// WiaLogin is the only reader, so the token must be set before the link is opened.
        /// </summary>
        public string AuthToken
        {
            get
            {
                return _authToken;
            }
            set
            {
                _authToken = value;
            }
        }
        public string AuthName
        {
            get
            {
                return _authName;
            }
            set
            {
                _authName = value;
            }
        }
        public string AuthPass
        {
            get
            {
                return _authPass;
            }
            set
            {
                _authPass = value;
            }
        }

        /// <summary>
        /// The module starts with no session, no unit, serial 0 and empty credentials. It then
        /// makes sure the JSON library sits next to SLibX.DirName before any JObject parsing is
        /// attempted.
        /// </summary>
        public ProtoWia() : base(ModuleTyp.ProtoWia, "Wialon")
        {
            _wiaEid = "";
            _wiaDevUid = "";
            DestinationSerial = 0;            
            AuthHost = "";
            AuthToken = "";
            AuthName = "";
            AuthPass = "";
            // These are file names only. Each is looked for in SLibX.DirName and, if missing, is
            // addressed inside the SLibX assembly by a pack URI.
            string[] resNames = new string[]
            {
                // 3rd party libs
                "Newtonsoft.Json.dll",
            };
            // The check runs on every construction, so a file that is already present is never
            // touched again. For a missing file, its pack URI is passed to
            // ResourcesWpf.CopyContent with an empty second argument.
            foreach (string s in resNames)
                if (!File.Exists(SLibX.DirName + "\\" + s))
                {
                    ResourcesWpf.CopyContent("pack://application:,,,/SLibX;component/" + s, "");
                }
        }

        // open link: login to wialon API
        protected override bool OnOpen()
        {
            // Opening succeeds only when the login returns a session id. On failure, WiaLogin or
            // WiaInteract has already filled LastError.
            if (WiaLogin())
                return true;
            return false;
        }

        // close link: logout from wialon API
        protected override bool OnClose()
        {
            // Closing always reports success, even if the logout request fails. WiaLogout empties
            // _wiaEid in either case, so a later open starts from a fresh login.
            if (_wiaEid != "")
                WiaLogout();
            return true;
        }

        /// <summary>
        /// This returns true without sending anything. All exchanges on this link go through
        /// SendPacketGetAnswer.
        /// </summary>
        protected override bool OnSend(byte[] buffer)
        {
            return true;
        }

        // вспомогательные функции -----------------------------------------------------------------

        //send HTTP POST request and read data to end, return null when error
        private string WiaInteract(string strReq)
        {
            // The whole request travels in strReq and the POST carries no body. The result is the
            // full response text, or null after LastError is set.
            StreamReader rs = null;
            HttpWebResponse response = null;
            // HTTP
            try
            {
                // Exceptions from building the request, connecting or getting a response all land
                // in the catch below. Non-success HTTP statuses are among them, because
                // GetResponse throws WebException for those, and the exception message becomes
                // LastError.
                var request = (HttpWebRequest)WebRequest.Create(strReq);
                request.Method = "POST";
                response = (HttpWebResponse)request.GetResponse();
                // If no response object is returned, the method fails with a "no response" message
                // instead of reading.
                if (response != null)
                    rs = new StreamReader(response.GetResponseStream());
                else
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, "Нет ответа на запрос POST");
                    return null;
                }
            }
            catch (Exception ex)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, ex.Message);
                return null;
            }
            // read all data
            var str = string.Empty;
            try
            {
                // The whole body is read into memory before any JSON is parsed. A read error
                // closes the response and fails the call.
                str = rs.ReadToEnd();
            }
            catch (Exception ex)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, ex.Message);
                response.Close();
                return null;
            }
            // An empty body is treated as a failure, so callers never receive an empty string,
            // only null or text they can hand to JObject.Parse.
            if (str.Length <= 0)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Данных не достаточно в ответе");
                response.Close();
                return null;
            }
            // Each path that obtained a response closes it before returning.
            response.Close();
            return str;
        }

        /// <summary>
        /// The code is turned into a Russian message that always ends with ", код " and the number.
        /// For example, 8 gives the wrong login or password text followed by ", код 8". Codes
        /// without a case, 6 among them, fall to the "unknown error" text, which is why WiaLogin
        /// handles 6 itself.
        /// </summary>
        private string WiaDecodeServerError(int errCode)
        {
            switch (errCode)
            {
                case 0:
                    return "Ответ сервера: ОК, код " + errCode.ToString();
                case 1:
                    return "Ответ сервера: Недействительная сессия, код " + errCode.ToString();
                case 2:
                    return "Ответ сервера: Неверное имя сервиса, код " + errCode.ToString();
                case 3:
                    return "Ответ сервера: Неверный результат, код " + errCode.ToString();
                case 4:
                    return "Ответ сервера: Неверный ввод, код " + errCode.ToString();
                case 5:
                    return "Ответ сервера: Ошибка выполнения запроса, код " + errCode.ToString();
                case 7:
                    return "Ответ сервера: Доступ запрещен, код " + errCode.ToString();
                case 8:
                    return "Ответ сервера: Неверный пароль или имя пользователя, код " + errCode.ToString();
                case 9:
                    return "Ответ сервера: Сервер авторизации недоступен, пожалуйста попробуйте повторить запрос позже, код " + errCode.ToString();
                case 10:
                    return "Ответ сервера: Превышен лимит одновременных запросов, код " + errCode.ToString();
                case 11:
                    return "Ответ сервера: Ошибка во время выполнения запроса на сброс пароля, код " + errCode.ToString();
                case 1001:
                    return "Ответ сервера: Нет сообщений для выбранного интервала, код " + errCode.ToString();
                case 1002:
                    return "Ответ сервера: Элемент с таким уникальным свойством уже существует или Невозможно создать элемент в связи с ограничениями биллинга, код " + errCode.ToString();
                case 1003:
                    return "Ответ сервера: Только один запрос разрешается в данный момент времени, код " + errCode.ToString();
                case 1004:
                    return "Ответ сервера: Превышено ограничение по числу сообщений, код " + errCode.ToString();
                case 1005:
                    return "Ответ сервера: Ограничение по времени выполнения было превышено, код " + errCode.ToString();
                case 2014:
                    return "Ответ сервера: Текущий пользователь не может быть выбран при создании учетной записи, код " + errCode.ToString();
                default:
                    return "Ответ сервера: Неизвестная ошибка, код " + errCode.ToString();
            }
        }

        //check connection state
        private bool WiaCheckIOPossibility()
        {
            // The checks run in this order: chosen serial, open session, host. The first one that
            // fails sets LastError and stops, so with no serial and no session only the serial
            // message is reported. WiaLogin does not call this check, which lets a login happen
            // before a unit is chosen.
            if (DestinationSerial == 0)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "активное устройство не выбрано");
                return false;
            }
            if (_wiaEid == "")
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "сессия не открыта");
                return false;
            }
            if (AuthHost == "")
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "хост не задан");
                return false;
            }
            return true;
        }

        // login to wialon API
        private bool WiaLogin()
        {
            // form URI params and login to API
            string wiaCommand = "https://" + AuthHost + "/wialon/ajax.html?svc=token/login&params={%22token%22:%22" + this.AuthToken + "%22}";
            // The params JSON is written with %22 in place of each double quote. The token is
            // inserted between two of them, giving {"token":"<token>"} once the server decodes the
            // URL.
            string strSrvResp = WiaInteract(wiaCommand);
            // A null here means WiaInteract has already described the failure in LastError.
            if (strSrvResp != null)
            {
                try
                {
                    // parse json
                    JObject jobj = JObject.Parse(strSrvResp);
                    // получение ID сессии wialon
                    string strDecode = (string)jobj["eid"];
                    // A reply with an "eid" key counts as a login, and the new id replaces any
                    // session id stored earlier.
                    if (strDecode != null)
                        _wiaEid = strDecode;
                    else
                    {
                        // try to get Error in reply
                        strDecode = (string)jobj["error"];
                        if (strDecode != null)
                        {
                            // When there is no eid, the "error" value is parsed as a decimal
                            // number to choose the message.
                            int errorCode = ExtensionString.ToIntEx(strDecode, 10);
                            // Code 6 gets its own "server not available" text because
                            // WiaDecodeServerError has no case for it.
                            if (errorCode == 6)
                                LastError = new ModuleError(ModuleErrorCode.Exception, "Ответ сервера: Сервер не доступен");
                            else
                                LastError = new ModuleError(ModuleErrorCode.Exception, WiaDecodeServerError(errorCode));
                        }
                        else
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Не получен ID сессии");
                        // A reply with neither eid nor error also fails, and LastError says that
                        // no session id was received.
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // A body that is not a JSON object makes JObject.Parse throw, and its message
                    // is stored here.
                    LastError = new ModuleError(ModuleErrorCode.Exception, ex.Message);
                    return false;
                }
                return true;
            }
            return false;
        }

        // logout from wialon API
        private bool WiaLogout()
        {
            // Nothing is sent without a session and a host, and the method then reports false.
            if ((_wiaEid != "") && (AuthHost != ""))
            {
                // form URI params and logout from API
                string wiaCommand = "https://" + AuthHost + "/wialon/ajax.html?svc=core/logout&params={}&sid=" + _wiaEid;
                string strSrvResp = WiaInteract(wiaCommand);
                // The session id is emptied before the reply is looked at, so a failed logout
                // still leaves the module logged out locally.
                _wiaEid = "";
                if (strSrvResp != null)
                {
                    return true;
                }
            }
            return false;
        }

        // поиск устройства в wialon по его seial=destinationSerial и получение его WIA DEV UID
        public bool WiaGetDeviceUid()
        {
            // This needs a serial and a session, but not _wiaDevUid, which is what this method
            // produces.
            if (!WiaCheckIOPossibility())
                return false;
            // request wialon
            string wiaCommand = "https://" + AuthHost + "/wialon/ajax.html?svc=core/search_items&params={%22spec%22:{%22itemsType%22:%22avl_unit%22,%22propName%22:%22sys_unique_id%22,%22propValueMask%22:%22" +
                DestinationSerial.ToString() + "%22,%22sortType%22:%22sys_id%22},%22force%22:1,%22flags%22:257,%22from%22:0,%22to%22:0}&sid=" + _wiaEid;
            // The search asks for avl_unit items whose sys_unique_id matches the decimal serial,
            // sorted by sys_id, with force, flags, from and to set as written in the query.
            string strSrvResp = WiaInteract(wiaCommand);
            if (strSrvResp != null)
            {
                try
                {
                    // parse json
                    JObject jobj = JObject.Parse(strSrvResp);
                    // get totalItemsCount and itemID
                    string strDecode = (string)jobj["totalItemsCount"];
                    // A "totalItemsCount" key marks a search result. Without it, the reply is
                    // treated as an error object.
                    if (strDecode != null)
                    {
                        // A count of 0 means no unit on the server has this serial.
                        if (ExtensionString.ToIntEx(strDecode, 10) == 0)
                        {
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Нет устройства S/N " + DestinationSerial + " на сервере Wialon");
                            return false;
                        }

                        // Exactly one match is required. For example, a count of "2" fails with a
                        // message quoting 2, and _wiaDevUid is left unchanged.
                        if (ExtensionString.ToIntEx(strDecode, 10) != 1)
                        {
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Не получен ID устройства, обнаружено " + strDecode + " устройств вместо 1");
                            return false;
                        }
                        // besides totalItemsCount we have to receive item ID
                        strDecode = (string)jobj.SelectToken("items[0].id");
                        // The count alone is not enough, because the id comes from items[0].id. A
                        // reply without that path fails even when the count is 1.
                        if (strDecode == null)
                        {
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Не удалось получить ID устройства из ответа сервера");
                            return false;
                        }
                        // The id is kept as text because later requests splice it straight into
                        // their query strings.
                        _wiaDevUid = strDecode;
                    }
                    else
                    {
                        // try to get Error in reply
                        strDecode = (string)jobj["error"];
                        // Without a count, the reply's "error" code is decoded. If there is no
                        // error either, a generic "device id not received" text is used.
                        if (strDecode != null)
                        {
                            int errorCode = ExtensionString.ToIntEx(strDecode, 10);
                            LastError = new ModuleError(ModuleErrorCode.Exception, WiaDecodeServerError(errorCode));
                        }
                        else
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Не получен ID устройства");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, ex.Message);
                    return false;
                }
                return true;
            }
            return false;
        }
        // обновление списка доступных команд устройства
        /* "cml": [
    {
      "c": "upload_cfg",
      "defs": [
        {
          "c": "upload_cfg",
          "ci": {
            "is": "ip",
            "p": "config_file_path"
          }
        },
        {
          "c": "upload_cfg_apply",
          "ci": {
            "is": "ip",
            "p": "config_file_path"
          }
        }
      ],
      "f": 48,
      "n": "config",
      "p": "",
      "tag": 0,
      "uacl": 274877906943
    }
	      */
        public bool WiaUpdateDeviceCmdList()
        {
            // This makes sure the unit has a command definition named "config" with command
            // "upload_cfg", and creates one if it does not. It first reads the unit item with
            // flags 524288 using the stored unit id.
            if (!WiaCheckIOPossibility())
                return false;
            // request wialon
            string wiaCommand = "https://" + AuthHost + "/wialon/ajax.html?svc=core/search_item&params={%22id%22:" + _wiaDevUid + ",%22flags%22:524288}&sid=" + _wiaEid;
            string strSrvResp = WiaInteract(wiaCommand);
            if (strSrvResp != null)
            {
                try
                {
                    // parse json
                    JObject jobj = JObject.Parse(strSrvResp);
                    // A "flags" key in the reply is taken as proof that the item was returned.
                    // Without it, the reply goes to the error branch at the bottom.
                    string strDecode = (string)jobj["flags"];
                    if (strDecode != null)
                    {
                        // check if cmd config upload_cfg already exists
                        bool bCmdExists = false;
                        // The loop probes the paths item.cml.1 through item.cml.31. The first
                        // entry where n is "config" and c is "upload_cfg" ends the search. Entries
                        // that lack either field are skipped.
                        for (int i = 1; i < 32; i++)
                        {
                            string n = (string)jobj.SelectToken("item.cml." + i + ".n");
                            string c = (string)jobj.SelectToken("item.cml." + i + ".c");
                            if ((n != null) && (c != null))
                            {
                                // Both fields have to match. An entry named "config" with another
                                // command does not count, and the definition is then created anew.
                                if ((n == "config" && c == "upload_cfg"))
                                {
                                    bCmdExists = true;
                                    break;
                                }
                            }
                        }
                        // If the definition is already there, the method returns true without
                        // sending the create request.
                        if (bCmdExists)
                            return true;
                        /*
                         svc=unit/update_command_definition 
                         &params={"itemId":3872937,
                         "id":0,
                         "callMode":"create",
                         "n":"config",
                         "c":"upload_cfg",
                         "l":"tcp",
                         "p":"",
                         "a":1}
                         &sid=<sid>

                         ответ:
                         {
                            "n": "",
                            "f": 48,
                            "p": "",
                            "id": 109561843,

                            "defs": [
                                {
                                "ci": {
                                    "is": "ip",
                                    "p": "config_file_path"
                                },
                                "c": "upload_cfg"
                                },
                                {
                                "ci": {
                                    "is": "ip",
                                    "p": "config_file_path"
                                },
                                "c": "upload_cfg_apply"
                                }
                            ],

                         */
                        wiaCommand = "https://" + AuthHost + "/wialon/ajax.html?svc=unit/update_command_definition&params={%22itemId%22:" + _wiaDevUid +
                            ",%22id%22:0,%22callMode%22:%22create%22,%22n%22:%22config%22,%22c%22:%22upload_cfg%22,%22l%22:%22tcp%22,%22p%22:%22%22,%22a%22:1}"
                            + "&sid=" + _wiaEid;
                        // The create call uses unit/update_command_definition with id 0 and
                        // callMode "create", and names the definition "config", command
                        // "upload_cfg", link "tcp", with empty parameters and a set to 1.
                        strSrvResp = WiaInteract(wiaCommand);
                        if (strSrvResp != null)
                        {
                            try
                            {
                                // parse json
                                jobj = JObject.Parse(strSrvResp);
                                // Only an "error" key in the reply counts as failure. Any other
                                // JSON object is accepted as success.
                                strDecode = (string)jobj["error"];
                                if (strDecode != null)
                                {
                                    int errorCode = ExtensionString.ToIntEx(strDecode, 10);
                                    LastError = new ModuleError(ModuleErrorCode.Exception, WiaDecodeServerError(errorCode));
                                    return false;
                                }
                                // set cmd config is ok
                                return true;
                            }
                            catch (Exception ex)
                            {
                                LastError = new ModuleError(ModuleErrorCode.Exception, ex.Message);
                                return false;
                            }
                        }
                        else
                            return false;
                    }
                    else
                    {
                        // try to get Error in reply
                        strDecode = (string)jobj["error"];
                        if (strDecode != null)
                        {
                            int errorCode = ExtensionString.ToIntEx(strDecode, 10);
                            LastError = new ModuleError(ModuleErrorCode.Exception, WiaDecodeServerError(errorCode));
                        }
                        else
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Не получен список команд устройства");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, ex.Message);
                    return false;
                }
            }
            return false;
        }

        // обновление списка датчиков (аttributes) устройства
        /* 
        {
            "sensors": [
                {
                    "id": "22728249",
                    "metrics": []
                } .. ]}
	      */
        public bool WiaUpdateDeviceSensorList()
        {
            // This makes sure the unit has a custom sensor named "_cmd_", and creates one if it
            // does not. It reads the unit item with flags 4096 using the stored unit id.
            if (!WiaCheckIOPossibility())
                return false;
            // request wialon
            string wiaCommand = "https://" + AuthHost + "/wialon/ajax.html?svc=core/search_item&params={%22id%22:" + _wiaDevUid + ",%22flags%22:4096}&sid=" + _wiaEid;
            string strSrvResp = WiaInteract(wiaCommand);
            if (strSrvResp != null)
            {
                try
                {
                    // parse json
                    JObject jobj = JObject.Parse(strSrvResp);
                    // As with the command list, the presence of "flags" separates an item reply
                    // from an error reply.
                    string strDecode = (string)jobj["flags"];
                    if (strDecode != null)
                    {
                        // check if sensor exists
                        bool bCmdExists = false;
                        // The loop probes the paths item.sens.1 through item.sens.31. A match
                        // needs n equal to "_cmd_" and t equal to "custom", and the first match
                        // ends the search.
                        for (int i = 1; i < 32; i++)
                        {
                            string n = (string)jobj.SelectToken("item.sens." + i + ".n");
                            string t = (string)jobj.SelectToken("item.sens." + i + ".t");
                            if ((n != null) && (t != null))
                            {
                                if ((n == "_cmd_" && t == "custom"))
                                {
                                    bCmdExists = true;
                                    break;
                                }
                            }
                        }
                        // If the sensor is already there, no create request is sent.
                        if (bCmdExists)
                            return true;
                        // The new sensor reads the message parameter "cmd", which is the same key
                        // WiaDeviceRead looks for in messages[i].p.cmd. Its "c" field is a JSON
                        // object written as a string value, so its quotes are escaped. For
                        // example, "\\%22act\\%22:1" in this source becomes \%22act\%22:1 in the
                        // URL and \"act\":1 after decoding.
                        wiaCommand = "https://" + AuthHost + "/wialon/ajax.html?svc=unit/update_sensor&params={%22itemId%22:" + _wiaDevUid +
                            ",%22id%22:0,%22callMode%22:%22create%22,%22n%22:%22_cmd_%22,%22t%22:%22custom%22,%22d%22:%22%22,%22m%22:%22%22,%22p%22:%22cmd%22,%22f%22:0" +
                            ",%22c%22:%22{\\%22act\\%22:1,\\%22appear_in_popup\\%22:false,\\%22ci\\%22:[],\\%22mu\\%22:0,\\%22pos\\%22:999}%22" +
                            ",%22vt%22:0,%22vs%22:0,%22tbl%22:[]}"
                            + "&sid=" + _wiaEid;
                        // A null means the transport failed, and LastError was already set by
                        // WiaInteract.
                        strSrvResp = WiaInteract(wiaCommand);
                        if (strSrvResp != null)
                        {
                            try
                            {
                                // parse json
                                jobj = JObject.Parse(strSrvResp);
                                // Only an "error" key marks failure. Any other object means the
                                // sensor was accepted.
                                strDecode = (string)jobj["error"];
                                if (strDecode != null)
                                {
                                    int errorCode = ExtensionString.ToIntEx(strDecode, 10);
                                    LastError = new ModuleError(ModuleErrorCode.Exception, WiaDecodeServerError(errorCode));
                                    return false;
                                }
                                // set sensor is ok
                                return true;
                            }
                            catch (Exception ex)
                            {
                                LastError = new ModuleError(ModuleErrorCode.Exception, ex.Message);
                                return false;
                            }
                        }
                        else
                            return false;
                    }
                    else
                    {
                        // try to get Error in reply
                        strDecode = (string)jobj["error"];
                        if (strDecode != null)
                        {
                            int errorCode = ExtensionString.ToIntEx(strDecode, 10);
                            LastError = new ModuleError(ModuleErrorCode.Exception, WiaDecodeServerError(errorCode));
                        }
                        else
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Не получен список датчиков устройства");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, ex.Message);
                    return false;
                }
            }
            return false;
        }

        // проверка готовности устройства
        /*
        {
          "item": {
            "cnm": 0,
            "cob": [],
            "cr": 1470141730,
            "flds": {},
            "drvrs": {},
            ...
            "cmds": [
              {
                "c": "upload_cfg",
                "defs": [
                ...
                ],
                "f": 48,
                "n": "config",
                "p": "",
                "tag": 0,
                "uacl": 274877906943
              }
            ],
            ...
            "netconn": {
                "data_flags": 256,
                "id": 71039,
                "node_id": 2,
                "val": "tcp"
              },
            ],
        */
        public bool WiaDeviceIsOnline()
        {
            // The unit counts as online here when its command list, read with flags 512, contains
            // an entry named "config". This is the same name WiaDeviceWrite later runs through
            // exec_cmd.
            if (!WiaCheckIOPossibility())
                return false;
            // request wialon
            string wiaCommand = "https://" + AuthHost + "/wialon/ajax.html?svc=core/search_item&params={%22id%22:" + _wiaDevUid + ",%22flags%22:512}&sid=" + _wiaEid;
            string strSrvResp = WiaInteract(wiaCommand);
            if (strSrvResp != null)
            {
                try
                {
                    // parse json
                    JObject jobj = JObject.Parse(strSrvResp);
                    // A missing "flags" key sends the reply to the error branch below.
                    string strDecode = (string)jobj["flags"];
                    if (strDecode != null)
                    {
                        // check if "config" cmd exists in cmds section
                        bool cmdExists = false;
                        // This scan uses array indexing, item.cmds[0] to item.cmds[31], and
                        // compares only the name n. At most 32 entries are looked at.
                        for (int i = 0; i < 32; i++)
                        {
                            string n = (string)jobj.SelectToken("item.cmds[" + i + "].n");
                            if (n != null)
                            {
                                if (n == "config")
                                {
                                    cmdExists = true;
                                    break;
                                }
                            }
                        }
                        // если в cmds не нашлась команда config, то устройство не подключено
                        if (!cmdExists)
                        {
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Устройство не подключено к серверу");
                            return false;
                        }
                    }
                    else
                    {
                        // try to get Error in reply
                        strDecode = (string)jobj["error"];
                        if (strDecode != null)
                        {
                            int errorCode = ExtensionString.ToIntEx(strDecode, 10);
                            LastError = new ModuleError(ModuleErrorCode.Exception, WiaDecodeServerError(errorCode));
                        }
                        else
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Не получено состояние готовности устройства");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, ex.Message);
                    return false;
                }
                // The method reaches true only when a "config" entry was found above.
                return true;
            }
            return false;
        }

        // определяет крайее время события в истории устройства от текущего времени
        /* 
        {
        "count": 1,
        "index": 4373,
        "messages": [
            {
            "f": 0,
            "i": 125212392,
            "p": {},
            "pos": {...},
            "rt": 103100,
            "t": 1474650861,
            "tp": "ud"
            }
        ]
        }*/
        private bool WiaDeviceGetLastEventTime()
        {
            // This sets _secEpochStart to one second after the unit's latest stored message.
            // SendPacketGetAnswer calls it before writing a request, so that only messages newer
            // than that point are read as the reply.
            if (!WiaCheckIOPossibility())
                return false;
            // request wialon
            // раньше  нужно убедиться что прочитано все от устройства
            // для этого делеам лишний запрос "unload individual request queue"
            string wiaCommand = "https://" + AuthHost + "/wialon/ajax.html?svc=messages/unload&params={}&sid=" + _wiaEid;
            // Only the presence of "error" is checked on this reply. Any other content lets the
            // method go on to load the last message.
            string strSrvResp = WiaInteract(wiaCommand);
            if (strSrvResp != null)
            {
                try
                {
                    // parse json
                    JObject jobj = JObject.Parse(strSrvResp);
                    string strDecode = (string)jobj["error"];
                    // No error key means the unload was accepted, and the real query follows.
                    if (strDecode == null)
                    {
                        // now actual time
                        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1);
                        // The current Unix time plus 3600 is passed as lastTime. For example, a
                        // current time of 1474650000 gives 1474653600.
                        int sec_now = (int)ts.TotalSeconds + 3600;// 3600 для компенсации разницы в часовых поясах сервера и нашем (для LAST_COUNT=1 отсутствие этой компенсации не страшно)
                        // Both lastCount and loadCount are 1, so at most one message comes back.
                        // It is the newest message at or before lastTime.
                        wiaCommand = "https://" + AuthHost + "/wialon/ajax.html?svc=messages/load_last&params={%22itemId%22:" + _wiaDevUid +
                            ",%22lastTime%22:" + sec_now + ",%22lastCount%22:1,%22flags%22:0,%22flagsMask%22:65280,%22loadCount%22:1}&sid=" + _wiaEid;
                        strSrvResp = WiaInteract(wiaCommand);
                        // The transport error is already in LastError, so the method only returns
                        // false here.
                        if (strSrvResp == null)
                            return false;
                        // This parse sits inside the outer try, so a malformed body ends up in the
                        // catch below.
                        jobj = JObject.Parse(strSrvResp);
                        strDecode = (string)jobj["count"];
                        if (strDecode != null)
                        {
                            // Anything other than exactly one message, including zero for a unit
                            // with no history, fails with "no events from the device".
                            if (ExtensionString.ToIntEx(strDecode, 10) != 1)
                            {
                                LastError = new ModuleError(ModuleErrorCode.Exception, "Нет событий от устройства на сервере");
                                return false;
                            }
                            // The time of that single message is read as text from messages[0].t.
                            string t2 = (string)jobj.SelectToken("messages[0].t");
                            if (t2 == null)
                            {
                                LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка декодирования времени крайнего события");
                                return false;
                            }
                            // Adding one second keeps the latest existing message out of the
                            // window that WiaDeviceRead loads next. A message at t=1474650861
                            // gives a window start of 1474650862.
                            _secEpochStart = ExtensionString.ToIntEx(t2, 10) + 1;
                        }
                        else
                        {
                            // try to get Error in reply
                            strDecode = (string)jobj["error"];
                            if (strDecode != null)
                            {
                                int errorCode = ExtensionString.ToIntEx(strDecode, 10);
                                LastError = new ModuleError(ModuleErrorCode.Exception, WiaDecodeServerError(errorCode));
                            }
                            else
                                LastError = new ModuleError(ModuleErrorCode.Exception, "Не получено время крайнего события устройства");
                            return false;
                        }
                    }
                    else
                    {
                        // try to get Error in reply
                        strDecode = (string)jobj["error"];
                        if (strDecode != null)
                        {
                            int errorCode = ExtensionString.ToIntEx(strDecode, 10);
                            LastError = new ModuleError(ModuleErrorCode.Exception, WiaDecodeServerError(errorCode));
                        }
                        else
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка получения времени крайнего события устройства");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, ex.Message);
                    return false;
                }
                // The method returns true only after _secEpochStart has been updated.
                return true;
            }
            return false;
        }

        // запись HEX строки в файл в папке cmd_files - всегда /cmd_files/device_serial.cfg
        private bool WiaDeviceWrite(string strHex)
        {
            // This has two steps. First it stores the request text as the content of the file
            // cmd_files/<serial>.cfg in the unit's storage. Then it asks the server to run the
            // "config" command over tcp with that file's path. The unit's answer is not read here.
            if (!WiaCheckIOPossibility())
                return false;
            // request wialon
            /* POST /wialon/ajax.html?svc=file/write&sid=<sid>&params=
             {
                "itemId":3790564,
                "storageType":1,
                "path":"cmd_files/4010541690.cfg",
                "content": "20D5326019260660003F71F00D000044000000000001A41BBD8593A611F095FCFFE0BE82C00000000000",
                "writeType":0,
                "contentType":1}*/
            string wiaCommand = "https://" + AuthHost + "/wialon/ajax.html?svc=file/write&params={%22itemId%22:" + _wiaDevUid +
                ",%22storageType%22:1,%22path%22:%22cmd_files/" + DestinationSerial + ".cfg%22,%22content%22:%22" + strHex + "%22,%22writeType%22:0,%22contentType%22:1}"
                + "&sid=" + _wiaEid;
            // The write uses storageType 1, writeType 0 and contentType 1, and the strHex text is
            // placed between quotes as the file content. For example, serial 12345 gives the path
            // cmd_files/12345.cfg, which overwrites the file used by the previous exchange for
            // that serial.
            string strSrvResp = WiaInteract(wiaCommand);
            if (strSrvResp != null)
            {
                try
                {
                    // parse json
                    JObject jobj = JObject.Parse(strSrvResp);
                    string strDecode = (string)jobj["error"];
                    // если ошибки нет - выполняем команду для прочтения файла в устройстве и его чтения
                    if (strDecode == null)
                    {/*
                     svc=unit/exec_cmd
                     &sid=<sid>
                     &params={
                         "itemId":"3872937",
                         "commandName":"config",
                         "linkType":"tcp",
                         "param":"{\"type\":1,\"path\":\"cmd_files/801067343.cfg\",\"itemId\":3872937}",
                         "timeout":10,
                         "flags":12}
                     &sid=<sid>
                     */
                        wiaCommand = "https://" + AuthHost + "/wialon/ajax.html?svc=unit/exec_cmd&params={%22itemId%22:" + _wiaDevUid +
                            ",%22commandName%22:%22config%22,%22linkType%22:%22tcp%22,%22param%22:%22{\\%22type\\%22:1,\\%22path\\%22:\\%22cmd_files/" + DestinationSerial +
                            ".cfg\\%22,\\%22itemId\\%22:" + _wiaDevUid + "}%22,%22timeout%22:10,%22flags%22:12}&sid=" + _wiaEid;
                        // The command param is itself a JSON string carrying type 1, the same file
                        // path and the unit id. Its inner quotes are escaped as \%22, the same way
                        // as in the sensor definition. A timeout of 10 and flags 12 are sent as
                        // written.
                        strSrvResp = WiaInteract(wiaCommand);
                        if (strSrvResp == null)
                            return false;
                        // This reply is also checked only for an "error" key. Accepting the
                        // command says nothing yet about the unit's answer.
                        jobj = JObject.Parse(strSrvResp);
                        strDecode = (string)jobj["error"];
                        // A decoded server error here means the file was written but the command
                        // was not run.
                        if (strDecode != null)
                        {
                            int errorCode = ExtensionString.ToIntEx(strDecode, 10);
                            LastError = new ModuleError(ModuleErrorCode.Exception, WiaDecodeServerError(errorCode));
                            return false;
                        }
                    }
                    else
                    {
                        // try to get Error in reply
                        strDecode = (string)jobj["error"];
                        if (strDecode != null)
                        {
                            int errorCode = ExtensionString.ToIntEx(strDecode, 10);
                            LastError = new ModuleError(ModuleErrorCode.Exception, WiaDecodeServerError(errorCode));
                        }
                        else
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка записи команды для устройства");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, ex.Message);
                    return false;
                }
                return true;
            }
            return false;
        }
        // чтение всех сообщений от устройства начиная с _secEpochStart и поиск крайнего ответа
        private bool WiaDeviceRead(ref string strHex)
        {
            // This looks for the unit's answer in messages stored from _secEpochStart onward.
            // strHex is left unchanged when no message carries a non-empty "cmd" parameter, and
            // the method still returns true in that case.
            if (!WiaCheckIOPossibility())
                return false;
            // As in WiaDeviceGetLastEventTime, an unload request comes before each load. Only a
            // reply without an "error" key lets the read go on.
            string wiaCommand = "https://" + AuthHost + "/wialon/ajax.html?svc=messages/unload&params={}&sid=" + _wiaEid;
            string strSrvResp = WiaInteract(wiaCommand);
            if (strSrvResp != null)
            {
                try
                {
                    // parse json
                    JObject jobj = JObject.Parse(strSrvResp);
                    string strDecode = (string)jobj["error"];
                    if (strDecode == null)
                    {
                        // The window is one hour wide from _secEpochStart. A start of 1474650862
                        // gives timeTo 1474654462.
                        int sec_post = _secEpochStart + 3600;// // сервер использует тайм-зону, отличную от нашей, поэтому ищем 1 час вперед
                        // At most 10 messages are requested from the window.
                        wiaCommand = "https://" + AuthHost + "/wialon/ajax.html?svc=messages/load_interval&params={%22itemId%22:" + _wiaDevUid +
                            ",%22timeFrom%22:" + _secEpochStart + ",%22timeTo%22:" + sec_post + ",%22flags%22:0,%22flagsMask%22:65280,%22loadCount%22:10}&sid=" + _wiaEid;
                        strSrvResp = WiaInteract(wiaCommand);
                        if (strSrvResp == null)
                            return false;
                        jobj = JObject.Parse(strSrvResp);
                        strDecode = (string)jobj["count"];
                        if (strDecode != null)
                        {
                            // The loop trusts the "count" value. Indices that have no matching
                            // messages entry give a null cmd and are skipped.
                            int count = ExtensionString.ToIntEx(strDecode, 10);
                            // Each non-empty p.cmd overwrites the previous one, so when several
                            // messages carry it, the last one in the reply wins.
                            for (int o = 0; o < count; o++)
                            {
                                string cmd = (string)jobj.SelectToken("messages[" + o + "].p.cmd");
                                if (cmd != null)
                                    if (cmd.Length > 0)
                                        strHex = cmd;
                            }
                        }
                        else
                        {
                            // try to get Error in reply
                            strDecode = (string)jobj["error"];
                            if (strDecode != null)
                            {
                                int errorCode = ExtensionString.ToIntEx(strDecode, 10);
                                LastError = new ModuleError(ModuleErrorCode.Exception, WiaDecodeServerError(errorCode));
                            }
                            else
                                LastError = new ModuleError(ModuleErrorCode.Exception, "Не получен список событий устройства");
                            return false;
                        }
                    }
                    else
                    {
                        // try to get Error in reply
                        strDecode = (string)jobj["error"];
                        if (strDecode != null)
                        {
                            int errorCode = ExtensionString.ToIntEx(strDecode, 10);
                            LastError = new ModuleError(ModuleErrorCode.Exception, WiaDecodeServerError(errorCode));
                        }
                        else
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка чтения ответа устройства");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, ex.Message);
                    return false;
                }
                // True means the server calls succeeded. The caller learns whether an answer
                // arrived by checking whether strHex changed.
                return true;
            }
            return false;
        }

        // Отправка пакета SENSORLOG.SPP всегда должен быть отправлен запрос на получение результатов
        public override byte[] SendPacketGetAnswer(MsrvSubpacket subPacket, byte cmdAdr, int cmdNumber, byte[] cmdData, int timeoutMsOverride = 0)
        {
            // check can we work
            if (!WiaCheckIOPossibility())
                return null;
            // получить текущее время события устройства
            if (!WiaDeviceGetLastEventTime())
                return null;

            // prepare data packet
            // byte[0] - packet subtype
            // byte[1,2] - cmd adr and number
            // byte[3-1323] - data
            var buf = new List<byte>();
            // The packet is built as: subtype byte, then address and low byte of the command
            // number (only for Command), then cmdData. For example, a Command with address 5,
            // number 18 and data {0xAA} gives [subtype, 5, 18, 0xAA]. cmdData may be null, which
            // leaves only the header.
            buf.Add((byte)subPacket);
            // Other subpacket types carry no address or number, so their answers cannot be matched
            // against a request below.
            if (subPacket == MsrvSubpacket.Command)
            {
                buf.Add(cmdAdr);
                buf.Add((byte)cmdNumber);
            }
            if (cmdData != null)
                buf.AddRange(cmdData);
            // The buffer is turned into text by Conv.BufferToAscii, and that text is the file
            // content. _secEpochStart was refreshed above, before the write, so the polling window
            // starts just after the unit's last message from before this request.
            string strRequestHex = Conv.BufferToAscii(buf.ToArray());
            // записать файл в его папку
            if (!WiaDeviceWrite(strRequestHex))
                return null;

            // read answer up to 15 seconds
            const int PACKET_TIMEOUT_MS = 15000;
            // start time
            DateTime dtStart = DateTime.Now;
            // This holds the elapsed time of the last check, so it can be quoted in the timeout
            // message.
            int dtMs = 0;
            // Each pass checks for an interrupt, checks the 15 s limit, makes two HTTP requests
            // through WiaDeviceRead, and sleeps 10 ms. Network time therefore sets the real pace,
            // and a read that starts just before the limit still runs to completion.
            while (true)
            {
                // read last ack to our command
                // check before read
                if ((EventInterrupt != null) && (0 == WaitHandle.WaitAny(new WaitHandle[] { EventInterrupt }, 0)))
                {
                    // WaitAny with a zero timeout only tests the event without blocking. Index 0
                    // means the event is signalled, and the exchange then ends as interrupted.
                    LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Interrupted.ToText());
                    return null;
                }

                TimeSpan dt = DateTime.Now - dtStart;
                dtMs = (int)dt.TotalMilliseconds;
                // The limit is exceeded only when the elapsed time is strictly above 15000 ms. For
                // example, at 15001 ms the call fails with a message quoting 15001.
                if (PACKET_TIMEOUT_MS < dtMs)
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, "пакет не принят, прошло " + dtMs + " мс.");
                    return null;
                }
                // The variable is reset before each read so that an empty result can be
                // recognised, because WiaDeviceRead does not touch it when no answer is found.
                strRequestHex = "";
                // A failed read ends the whole exchange at once, with WiaDeviceRead's error. It is
                // not retried within the time limit.
                if (!WiaDeviceRead(ref strRequestHex))
                    return null;
                if (strRequestHex != "")
                {
                    // Conv.AsciiToBuffer reverses the text form used for the request to get the
                    // answer bytes back.
                    byte[] ans = Conv.AsciiToBuffer(strRequestHex);
                    // Every answer must hold at least 3 bytes, whatever the subpacket type.
                    if (ans.Length < 3)
                    {
                        LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка длины принятого пакета от Wialon");
                        return null;
                    }
                    if (subPacket == MsrvSubpacket.Command)
                    {
                        if (ans.Length >= 3)
                        {
                            // A Command answer has to echo the request's address and the low byte
                            // of its number. An answer for another command fails the exchange
                            // instead of being skipped while polling goes on.
                            if ((ans[0] == cmdAdr) && (ans[1] == (byte)cmdNumber))
                            {
                                // The third byte is the command result. Any value other than Ok is
                                // turned into text by MsrvCommand.GetText and the call returns
                                // null.
                                if (ans[2] != (byte)MsrvCommandResult.Ok)
                                {
                                    // The result byte is cast to MsrvCommandResult before GetText,
                                    // so a byte outside the known values is still handed to it.
                                    LastError = new ModuleError(ModuleErrorCode.Exception, MsrvCommand.GetText((MsrvCommandResult)ans[2]));
                                    return null;
                                }
                                else
                                    return ans;
                            }
                            else
                            {  // wrong packet
                                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.WrongParam.ToText());
                                return null;
                            }
                        }
                    }
                    else
                        return ans;
                }
                // The short sleep only spaces out the polls, and the time limit above still bounds
                // the loop.
                System.Threading.Thread.Sleep(10);
            }
        }
    }
}
