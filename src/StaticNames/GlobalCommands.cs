/*
 * Holds the fixed text of a line-based control protocol and of its network-settings form as
 * compile-time string constants, grouped into classes by topic, with no state or methods. Most
 * commands are a lowercase verb ending in a space followed by a resource name, so the CMD_ values
 * repeat joins of the verb and resource constants. The same resource names recur as parameter keys
 * in other classes and as control-name stems, so a renamed value must be changed in every copy.
 * Being const, each value is inlined into any assembly that reads it, and that assembly must be
 * rebuilt after a change.
 */
using System;

namespace StaticNames
{
    /// <summary>
    /// Ключевые команды и их параметры
    /// исключительно для управляющих интерфейсов
    /// </summary>
    public class GlobalCommands
    {
        /// <summary>
        /// Filled with string.Format: with the arguments "A" and "B" it yields "A:B:". Every part,
        /// including the last, is followed by a colon, so a value appended afterwards needs no
        /// separator.
        /// </summary>
        public const string PARTITION_FORMAT_CMD = "{0}:{1}:";  //{0}-partType {1}-action
        public const string	OK = "ok";
        public const string FAIL = "fail";
        public const string _NTP = "ntp";
        /// <summary>
        /// Ends in an underscore rather than a number, leaving room for an index suffix such as the
        /// "eth_0" named in the field-count comments below.
        /// </summary>
        public const string _ETH = "eth_";
        public const string _ROUTE = "route_";
        /// <summary>
        /// Each verb ends in one space, so joining it with a resource name gives a full command:
        /// _GET plus _ETH_COUNT gives "get eth_count", the same text as CMD_GET_ETH_COUNT.
        /// </summary>
        public const string _SET = "set ";
        public const string _GET = "get ";
        public const string _STOP = "stop ";
        public const string _START = "start ";
        public const string _RESTART = "restart ";
        public const string _FAILOVER = "failover";
        public const string _SPECIALS = "specials";
        public const string _EXTS = "exts";
        public const string _DATETIME = "currentdt";
        public const string _TIMEZONE = "currenttz";
        public const string _ETH_COUNT = "eth_count";
        public const string _ROUTE_COUNT = "route_count";
        public const string _APPS_STATE = "apps_state";
        public const string _APPS_VERSION = "apps_version";
        public const string _FIRST_MESSAGE = "first_message";
        public const string _NEXT_MESSAGE = "next_message";
        public const string _PLC_SERIALMONITOR = "plc_serialmonitor";
        public const string _WEBSERVER = "webserver";
        public const string _ISAGRAF_PROGRAM_STATE = "isagraf_program_state";

        //описание команд
        public const string CMD_ACP_HANDSHAKE = "ISaGRAF Workbench ACP";
        /// <summary>
        /// These whole literals repeat the verb-plus-resource joins and are not built from the
        /// constants above, so any edit to a verb or resource must be made in both places by hand.
        /// </summary>
        public const string CMD_GET_ETH_COUNT = "get eth_count";
        public const string CMD_GET_ROUTE_COUNT = "get route_count";
        public const string CMD_SET_BLINK = "blink";
        public const string CMD_CLEAR_FIRMWARE = "clear firmware";
        public const string CMD_CLEAR_ROUTE = "clear route";
        public const string CMD_APPLY_SYSTEM_PATCH = "apply system patch";
        /// <summary>
        /// The text begins with the same "start " prefix as _START, not with "apply ", so matching
        /// on an "apply " prefix will not find it.
        /// </summary>
        public const string CMD_APPLY_DIAGNOSTIC_PATCH = "start diag collection";
        /// <summary>
        /// The eth and route set/get commands end in an underscore, so the caller must append the
        /// interface or route index to form a complete command.
        /// </summary>
        public const string CMD_SET_ETH = "set eth_";
        public const string CMD_GET_ETH = "get eth_";
        public const string CMD_SET_ROUTE = "set route_";
        public const string CMD_GET_ROUTE = "get route_";
        public const string CMD_GET_NTP = "get ntp";
        public const string CMD_SET_NTP = "set ntp";
        public const string CMD_STOP_NTP = "stop ntp";
        public const string CMD_START_NTP = "start ntp";
        public const string CMD_RESTART_NTP = "restart ntp";
        public const string CMD_GET_FAILOVER = "get failover";
        public const string CMD_SET_FAILOVER = "set failover";
        public const string CMD_GET_SPECIALS = "get specials";
        public const string CMD_GET_EXTS = "get exts";
        public const string CMD_SET_SPECIALS = "set specials";
        public const string CMD_APPLY_NETCONFIG = "apply netconfig";
        public const string CMD_GET_DATETIME = "get currentdt";
        public const string CMD_GET_TIMEZONE = "get currenttz";
        /// <summary>
        /// The text ends without a space, unlike the _SET prefix it starts with, so any argument
        /// joined to it needs its own separator.
        /// </summary>
        public const string CMD_SET_DATETIME = "set currentdt"; //YYYY:MM:DD-hh:mm:ss
        public const string CMD_SET_TIMEZONE = "set currenttz"; //+H 
        public const string CMD_GET_APPS_STATE = "get apps_state";
        public const string CMD_GET_APPS_VERSION = "get apps_version";
        public const string CMD_STOP_PLC_SERIALMONITOR = "stop plc_serialmonitor";
        public const string CMD_START_PLC_SERIALMONITOR = "start plc_serialmonitor";
        public const string CMD_RESTART_PLC_SERIALMONITOR = "restart plc_serialmonitor";
        public const string CMD_START_WEBSERVER = "start webserver";
        public const string CMD_STOP_WEBSERVER = "stop webserver";
        public const string CMD_GET_ISAGRAF_PROGRAM_STATE = "get isagraf_program_state";
        public const string CMD_GET_FIRST_MESSAGE = "get first_message";
        public const string CMD_GET_NEXT_MESSAGE = "get next_message";
        /// <summary>
        /// These commands have no verb or resource constants above and exist only as whole phrases.
        /// Several of them end in "encrypt setting", so matching with EndsWith or Contains would
        /// not tell them apart.
        /// </summary>
        public const string CMD_ENCRYPT_SETTING = "encrypt setting";
        public const string CMD_APPLY_ENCRYPT_SETTING = "apply encrypt setting";
        public const string CMD_SET_DEFAULT_ENCRYPT = "set default encrypt setting";
        public const string CMD_GET_ENCRYPT_SETTING = "get encrypt setting";
        public const string CMD_DELETE_ENCRYPT_SETTING = "delete encrypt setting";
        public const string CMD_MOVE_DEFAULT_ENCRYPT = "move encrypt setting";
    }

    /// <summary>
    /// Параметры информации о запущенных приложениях FAILOVER MODULE
    /// </summary>
    public class AppsStateParameters
    {
        /// <summary>
        /// Same text as GlobalCommands._APPS_STATE and _APPS_VERSION; each pair must stay equal.
        /// </summary>
        public const string PAR_APPS_STATE = "apps_state";
        public const string PAR_APPS_VERSION = "apps_version";
        public const string PAR_APPS_PLCSBUSDRIVER = "PLCBusDriver";
        public const string PAR_APPS_NANOBROKER = "NanoBroker";
        public const string PAR_APPS_PLCSERIALMONITOR = "PLCSerialMonitor";
        public const string PAR_APPS_PLCCONFIGSERVER = "PLCConfigServer";
        public const string PAR_APPS_PLCISAGRAF = "ISaGRAF";
        public const string PAR_APPS_PLCISAVM = "ISaVM";
        public const string PAR_APPS_PLCINDICATE = "PLCIndicate";
        public const string PAR_APPS_PLCPOWERLINK_MN = "PLCPowerlink_MN";
        public const string PAR_APPS_PLCPOWERLINK_CN = "PLCPowerlink_CN";
        public const string PAR_APPS_PLCDIAG = "PLCDiag";
        /// <summary>
        /// The last three entries are Russian display captions containing spaces, not single-token
        /// application names like the entries above.
        /// </summary>
        public const string PAR_APPS_PLCSTACK = "Общая версия";
        public const string PAR_APPS_EMBEDEDPLIS = "Версия ПЛИС";
        public const string PAR_APPS_EXTPLIS = "Версия ПЛИС ext";
    }

    /// <summary>
    /// Параметры управления Ethernet-интерфейсами и таблицей маршрутизации
    /// </summary>
    public class EthStateParameters
    {
        public const string PAR_ETH = "eth";
        public const string PAR_ETH_Id = "eth_";
        /// <summary>
        /// Same text as GlobalCommands._ETH_COUNT, and PAR_ETH_Id likewise equals
        /// GlobalCommands._ETH.
        /// </summary>
        public const string PAR_ETH_COUNT = "eth_count";
        public const string PAR_ETH_INDEX = "key";
        public const string PAR_ETH_IPV4 = "ip";
        public const string PAR_ETH_IPV4_SEC = "ip_sec";
        public const string PAR_ETH_MASK = "mask";
        public const string PAR_ETH_GATEWAY = "gateway";
        public const string PAR_ETH_MAC = "mac";
        public const string PAR_ETH_DHCP = "dhcp";
        public const string PAR_ETH_USE_GATEWAY = "usegateway";
        public const string PAR_ETH_ISUP = "isup";
        /// <summary>
        /// Nine, the same as the number of per-interface keys declared above, from PAR_ETH_INDEX to
        /// PAR_ETH_ISUP. Adding or removing one of those keys does not change this number.
        /// </summary>
        public const Int32 ETH_FIELDS_COUNT = 9;    //данные для ступки запроса по eth_0
        public const Int32 ROUTE_FIELDS_COUNT = 5;  //данные для ступки запроса по route_0
    }

    /// <summary>
    /// Параметры управления синхронизацией времени с сервером NTP
    /// </summary>
    public class NTPStateParameters
    {
        public const string PAR_NTP = "ntp";
        /// <summary>
        /// These keys contain a space, so splitting a reply on whitespace would break "primary ntp"
        /// into two tokens.
        /// </summary>
        public const string PAR_NTP_PRIMARY = "primary ntp";
        public const string PAR_NTP_SECONDARY = "secondary ntp";
        public const string PAR_NTP_STATE = "ntpd state";
        /// <summary>
        /// These are Russian user-facing messages, not protocol keys. The second one reports a
        /// space in a server address.
        /// </summary>
        public const string PAR_NTP_SERVER_ABSENT = "Отсутствует";
        public const string PAR_NTP_SERVER_NAME_ERROR = "Нельзя использовать пробел в адресе сервера";
    }

    /// <summary>
    /// Другие параметры управляющего интерфейса
    /// </summary>
    public class OthersParameters
    {
        public const string PAR_DATETIME = "currentdt";
        public const string PAR_TIMEZONE = "currenttz";
        public const string PAR_ISAGRAF_PROGRAM_STATE = "isagraf_program_state";
        
        /// <summary>
        /// A single space, not an empty string: string.IsNullOrEmpty returns false for it, while
        /// IsNullOrWhiteSpace returns true.
        /// </summary>
        public const string PAR_STATE_EMPTY = " ";
        public const string PAR_STATE_RUN = "Работает";
        public const string PAR_STATE_ERROR = "Ошибка";
        public const string PAR_STATE_STOP = "Остановлен";
        public const string PAR_STATE_UNKNOWN = "Неизвестен";
        public const string PAR_STATE_START = "Запустить";

        public const string PAR_FIRSTMESSAGE = "first_message";
        public const string PAR_NEXTMESSAGE = "next_message";
        
        /// <summary>
        /// Both captions end with a space, so any text joined after them stays separated.
        /// </summary>
        public const string PAR_FINDDEVICE = "Поиск устройств ";
        public const string PAR_BLINK = "Подсветить ";
    }

    /// <summary>
    /// Параметры элементов управлений на форме настроек сети
    /// </summary>
    public class ControlsNamesParameters
    {
        /// <summary>
        /// Control names join a stem and a suffix: _IP plus _LABEL gives "ipLabel" (PAR_IP_LABEL),
        /// and _IP_SEC plus _BOX gives "ip_secBox" (PAR_IP_SEC_BOX). The stems equal the
        /// EthStateParameters keys, so a renamed key also changes the control names derived from
        /// it.
        /// </summary>
        public const string _LABEL = "Label";
        public const string _IP = "ip";
        public const string _IP_SEC = "ip_sec";
        public const string _MASK = "mask";
        public const string _MAC = "mac";
        public const string _GATEWAY = "gateway";
        public const string _BOX = "Box";
        /// <summary>
        /// These Russian display captions take no part in the stem-plus-suffix names above.
        /// </summary>
        public const string TITLE_IP_NAME = "IP адрес (PR)";
        public const string TITLE_IP_SEC_NAME = "IP адрес (SE)";
        public const string TITLE_MASK_NAME = "Маска подсети";
        public const string TITLE_MAC_NAME = "MAC адрес";
        public const string TITLE_GATEWAY_NAME = "IP адрес шлюза";
        public const string PAR_IP_NAME = "ip";
        public const string PAR_IP_SEC_NAME = "ip_sec";
        public const string PAR_MASK_NAME = "mask";
        public const string PAR_MAC_NAME = "mac";
        public const string PAR_GATEWAY_NAME = "gateway";
        /// <summary>
        /// Same text as EthStateParameters.PAR_ETH_DHCP and PAR_ETH_USE_GATEWAY, but these have no
        /// label or box variants.
        /// </summary>
        public const string PAR_DHCP_CHECK = "dhcp";
        public const string PAR_USEGATEWAY_CHECK = "usegateway";
        public const string PAR_IP_LABEL = "ipLabel";
        public const string PAR_IP_SEC_LABEL = "ip_secLabel";
        public const string PAR_MASK_LABEL = "maskLabel";
        public const string PAR_MAC_LABEL = "macLabel";
        public const string PAR_GATEWAY_LABEL = "gatewayLabel";
        public const string PAR_IP_BOX = "ipBox";
        public const string PAR_IP_SEC_BOX = "ip_secBox";
        public const string PAR_MASK_BOX = "maskBox";
        public const string PAR_MAC_BOX = "macBox";
        public const string PAR_GATEWEY_BOX = "gatewayBox";
    }

    /// <summary>
    /// Состояния процесса ISaGRAF
    /// </summary>
    public class ApplicationStateCode
    {
        /// <summary>
        /// The codes are strings, so comparisons are textual: "10" does not sort after "9", and a
        /// prefix test for "1" also matches "10". Parse a code to an integer before any range
        /// check. "-100" and "-1" fall outside the run "0" to "10" used by the other codes.
        /// </summary>
        public const string Absent = "-100";
        public const string Stop = "-1";
        public const string Run = "0";
        public const string Sleep = "1"; //TASK_INTERRUPTIBLE   16384       S #define TASK_INTERRUPTIBLE  0x00000001
        public const string UWait = "2"; //TASK_UNINTERRUPTIBLE 0x00000002  D #define TASK_UNINTERRUPTIBLE 0x00000002
        public const string Zombie = "3"; //EXIT_ZOMBIE  0x00000020  Z     EXIT_ZOMBIE        0x00000020
        public const string SigStop = "4"; // SIGNAL_STOP_STOPPED 0x00000010  T #define TASK_STOPPED 0x00000004
        public const string Wait = "5"; //TASK_NONINTERACTIVE


        //ещё не видел
        public const string Idle = "6";
        public const string Dead = "7"; //EXIT_DEAD    0x00000010  X      EXIT_DEAD          0x00000010
        public const string WakeKill = "8"; //TASK_WAKEKILL  0x00000100  #define TASK_WAKEKILL     128
        public const string TraceStop = "9"; //SIGNAL_STOP_TRACED  0x00000020  t     #define TASK_TRACED       8
        public const string Parked = "10";//P
    }
}
