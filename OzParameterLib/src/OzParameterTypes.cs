/*
 * Defines every parameter code exchanged with the Control Board, each as a hex value with an
 * EnumDescription label. No underlying type is given, so the members are int. The high byte of
 * each value picks the category: 0x00 state, 0x01 faults, 0x02 measurements, 0x03 commands, 0x04
 * memory access, 0x05 config access and 0x06 version info. 0xFF00 and above are kept for illegal
 * and undefined messages. Within a category the next nibble usually picks a subsystem block, whose
 * generic member sits at low nibble zero.
 */
namespace OzParameterLib
{
    using EnumExtensions;

    /*!
     @def	 OzParameterTypes
     @brief	 Define the parameter types exchanged with the Control Board
     */
    public enum OzParameterTypes
    {
        /// <summary>
        /// STATE is 0, which is the default of any enum, so a field of this type that was never
        /// assigned reads as the generic state parameter and not as NOT_DEFINED.
        /// </summary>
        [EnumDescription("Generic State Parameter")] STATE = 0x00,
        /// <summary>
        /// State codes use only the low byte. System entries fill 0x01-0x0F, AFE entries the 0x10
        /// block and motor entries the 0x20 block, so 0x13 reads as AFE block, entry 3.
        /// </summary>
        [EnumDescription("System State")] STATE_SYSTEM = 0x01,
        [EnumDescription("Mode")] STATE_CONTROL_LOOP = 0x02,
        [EnumDescription("Generic AFE State")] STATE_AFE = 0x10,
        [EnumDescription("Grid Status")] STATE_AFE_GRID = 0x11,
        [EnumDescription("PLL Lock Status")] STATE_AFE_PLL_LOCK = 0x12,
        [EnumDescription("Grid Contactor State")] STATE_AFE_GRID_CONTACT = 0x13,
        [EnumDescription("Charge Contactor State")] STATE_AFE_CHARGE_CONTACT = 0x14,
        [EnumDescription("AB Leading")] STATE_AFE_AB_PHASE_LEAD = 0x15,
        [EnumDescription("Generic Motor State")] STATE_MTR = 0x20,
        [EnumDescription("Brake State")] STATE_MTR_BRAKE = 0x21,
        [EnumDescription("Motor Contactor State")] STATE_MTR_CONTACT = 0x22,

        /// Fault Codes
        /// (should be in the range 256 - 511)
        [EnumDescription("Generic Fault Parameter")] FAULT = 0x00100,
        //------------------------SUPPLY FAULTS------------------------
        [EnumDescription("1.5 V Under")] FAULT_SUPPLY_1p5V_UNDER = 0x00101,
        /// <summary>
        /// Supply faults run 0x101-0x10E in Under/Over pairs per rail: each Under value is odd and
        /// the matching Over value is the next even one. For example, the 15 V rail uses 0x109 and
        /// 0x10A.
        /// </summary>
        [EnumDescription("1.5 V Over")] FAULT_SUPPLY_1p5V_OVER = 0x00102,
        [EnumDescription("3.3 V Under")] FAULT_SUPPLY_3p3V_UNDER = 0x00103,
        [EnumDescription("3.3 V Over")] FAULT_SUPPLY_3p3V_OVER = 0x00104,
        [EnumDescription("5 V Under")] FAULT_SUPPLY_5V_UNDER = 0x00105,
        [EnumDescription("5 V Over")] FAULT_SUPPLY_5V_OVER = 0x00106,
        [EnumDescription("-5 V Under")] FAULT_SUPPLY_n5V_UNDER = 0x00107,
        [EnumDescription("-5 V Over")] FAULT_SUPPLY_n5V_OVER = 0x00108,
        [EnumDescription("15 V Under")] FAULT_SUPPLY_15V_UNDER = 0x00109,
        [EnumDescription("15 V Over")] FAULT_SUPPLY_15V_OVER = 0x0010A,
        [EnumDescription("-15 V Under")] FAULT_SUPPLY_n15V_UNDER = 0x0010B,
        [EnumDescription("-15 V Over")] FAULT_SUPPLY_n15V_OVER = 0x0010C,
        [EnumDescription("24 V Under")] FAULT_SUPPLY_24V_UNDER = 0x0010D,
        [EnumDescription("24 V Over")] FAULT_SUPPLY_24V_OVER = 0x0010E,

        //----------------------INVERTER FAULTS----------------------
        [EnumDescription("Generic Inverter Fault")] FAULT_INV = 0x00110,
        /// <summary>
        /// The hardware phase faults 0x112-0x114 and their SW counterparts 0x116-0x118 differ by 4.
        /// The DC link pair breaks that offset, with HW at 0x119 and SW at 0x11A.
        /// </summary>
        [EnumDescription("Inv Temp")] FAULT_INV_TEMP = 0x00111,
        [EnumDescription("Inv Phase U")] FAULT_INV_PHASE_U = 0x00112,
        [EnumDescription("Inv Phase V")] FAULT_INV_PHASE_V = 0x00113,
        [EnumDescription("Inv Phase W")] FAULT_INV_PHASE_W = 0x00114,
        [EnumDescription("Relay")] FAULT_RELAY = 0x00115,
        [EnumDescription("SW Inv Phase U")] FAULT_SW_INV_PHASE_U = 0x00116,
        [EnumDescription("SW Inv Phase V")] FAULT_SW_INV_PHASE_V = 0x00117,
        [EnumDescription("SW Inv Phase W")] FAULT_SW_INV_PHASE_W = 0x00118,
        [EnumDescription("Inv DC Link")] FAULT_HW_INV_DC_LINK_V = 0x00119,
        [EnumDescription("SW Inv DC Link")] FAULT_SW_INV_DC_LINK_V = 0x0011A,

        //------------------------AFE FAULTS-------------------------
        [EnumDescription("Generic AFE Fault")] FAULT_AFE = 0x00120,
        /// <summary>
        /// AFE faults fill 0x121-0x127 and leave 0x128-0x12F unassigned within the 0x120 block.
        /// </summary>
        [EnumDescription("PLL Lock")] FAULT_AFE_PLL_LOCK = 0x00121,
        [EnumDescription("Grid Volt")] FAULT_AFE_GRID_VOLT = 0x00122,
        [EnumDescription("Charge Contactor")] FAULT_AFE_CHARGE_CONTACT = 0x00123,
        [EnumDescription("Charge Timeout")] FAULT_AFE_CHARGE_CONTACT_TIMEOUT = 0x00124,
        [EnumDescription("Grid Contactor")] FAULT_AFE_GRID_CONACT = 0x00125,
        [EnumDescription("Grid Volt OOT")] FAULT_AFE_GRID_VOL_OOT = 0x00126,
        [EnumDescription("Grid Freq OOT")] FAULT_AFE_GRID_FRQ_OOT = 0x00127,

        //-------------------MOTOR CONTROLLER FAULTS-------------------
        [EnumDescription("Generic Motor Controller Fault")] FAULT_MTR = 0x00130,
        /// <summary>
        /// Motor controller faults run 0x131-0x13B. FAULT_BRK_ERR at 0x13A therefore groups by
        /// value with the motor block, not with the 0x170 brake chopper block that its name prefix
        /// suggests.
        /// </summary>
        [EnumDescription("HW Motor Temp")] FAULT_MTR_HW_OVR_TEMP = 0x00131,
        [EnumDescription("SW Motor Temp")] FAULT_MTR_SW_OVR_TEMP = 0x00132,
        [EnumDescription("Motor Current")] FAULT_MTR_OVR_CURRENT = 0x00133,
        [EnumDescription("Speed")] FAULT_MTR_OVR_SPEED = 0x00134,
        [EnumDescription("Torque Max")] FAULT_MTR_TRQ_MAX = 0x00135,
        [EnumDescription("Torque Limited by Brake")] FAULT_MTR_TRQ_BRK = 0x00136,
        [EnumDescription("Torque Temp Derate")] FAULT_MTR_TRQ_TEMP = 0x00137,
        [EnumDescription("Iq Current Foldback")] FAULT_MTR_IQ_FOLDBACK = 0x00138,
        [EnumDescription("Id Current Foldback")] FAULT_MTR_ID_FOLDBACK = 0x00139,
        [EnumDescription("Brake Error")] FAULT_BRK_ERR = 0x0013A,
        [EnumDescription("Align Error")] FAULT_MTR_ALIGN = 0x0013B,

        //-----------------------GENERIC FAULTS-----------------------
        [EnumDescription("HW Temp")] FAULT_HW_OVR_TEMP = 0x00140,              // Driver Temp > Max
        /// <summary>
        /// This block places HW and SW variants of the same quantity at consecutive values:
        /// temperature at 0x140/0x141, voltage at 0x142/0x143 and current at 0x144/0x145.
        /// </summary>
        [EnumDescription("SW Temp")] FAULT_SW_OVR_TEMP = 0x00141,              // Driver Temp > Max
        [EnumDescription("HW Ovr Volt")] FAULT_HW_OVR_VOLT = 0x00142,
        [EnumDescription("SW Ovr Volt")] FAULT_SW_OVR_VOLT = 0x00143,
        [EnumDescription("HW Ovr Curr")] FAULT_HW_OVR_CURRENT = 0x00144,       // HW Over current fault
        [EnumDescription("SW Ovr Curr")] FAULT_SW_OVR_CURRENT = 0x00145,       // SW Over current fault
        [EnumDescription("Enclosure Temp")] FAULT_ENC_TEMP = 0x00146,          // Electronics Box Temp.
        [EnumDescription("Battery Temp")] FAULT_BATT_TEMP = 0x00147,           // Capacitor bank temperature

        //----------------------MOTOR TEMP FAULTS---------------------
        [EnumDescription("Temp A")] FAULT_TEMP_A = 0x00148,
        /// <summary>
        /// The motor temperature sensors continue the 0x140 block at 0x148-0x14D because 0x150
        /// belongs to communication faults. A grouping by the 0x10 nibble alone puts them with the
        /// generic faults.
        /// </summary>
        [EnumDescription("Temp B")] FAULT_TEMP_B = 0x00149,
        [EnumDescription("Temp C")] FAULT_TEMP_C = 0x0014A,
        [EnumDescription("Aux A")] FAULT_TEMP_AUX_A = 0x0014B,
        [EnumDescription("Aux B")] FAULT_TEMP_AUX_B = 0x0014C,
        [EnumDescription("Aux C")] FAULT_TEMP_AUX_C = 0x0014D,

        //--------------------COMMUNICATION FAULTS--------------------
        [EnumDescription("Generic Comms Fault")] FAULT_COMM = 0x00150,
        /// <summary>
        /// The 0x150 communication block holds just one specific fault. Any further comms fault
        /// would take 0x152 or above, up to 0x15F.
        /// </summary>
        [EnumDescription("Comms Timeout")] FAULT_COMM_TIMEOUT = 0x00151,

        //-------------------------MISC FAULTS--------------------------
        [EnumDescription("EEPROM")] FAULT_MISC_EEPROM = 0x00160,

        //------------------------BRAKE FAULTS-------------------------
        [EnumDescription("Generic Brake Chopper Fault")] FAULT_BRK = 0x00170,
        /// <summary>
        /// Brake chopper faults sit at 0x171-0x173, after a single EEPROM entry that occupies the
        /// whole 0x160 block.
        /// </summary>
        [EnumDescription("HW Brake Temp")] FAULT_BRK_HW_OVR_TEMP = 0x00171,
        [EnumDescription("SW Brake Temp")] FAULT_BRK_SW_OVR_TEMP = 0x00172,
        [EnumDescription("Brake Current")] FAULT_BRK_SW_OVR_CURRENT = 0x00173,

        //---------------------- Boost FAULTS-------------------------
        [EnumDescription("Generic Boost Fault")] FAULT_BOOST = 0x00180,
        /// <summary>
        /// Boost faults use every slot from 0x181 to 0x18F, all fifteen non-generic values of the
        /// 0x180 block. Another boost fault could not stay inside this block. The voltage-input
        /// pairs are split: A at 0x183/0x184, B at 0x18C/0x18D and C at 0x18E/0x18F.
        /// </summary>
        [EnumDescription("Current Limit in Effect")] FAULT_BOOST_CUR_LIM_EFF = 0x00181,
        [EnumDescription("Low VOut Current Limit")] FAULT_BOOST_LOW_VOUT_CUR_LIM = 0x00182,
        [EnumDescription("High Vin Voltage A")] FAULT_BOOST_HIGH_VIN_V = 0x00183,
        [EnumDescription("Low Vin Voltage A")] FAULT_BOOST_LOW_VIN_V = 0x00184,
        [EnumDescription("High Vout Voltage")] FAULT_BOOST_HIGH_VOUT_V = 0x00185,
        [EnumDescription("Low Vout Voltage")] FAULT_BOOST_LOW_VOUT_V = 0x00186,
        [EnumDescription("Low Vaux Voltage")] FAULT_BOOST_LOW_VAUX_V = 0x00187,
        [EnumDescription("Precharge Vin Wait/Bleed")] FAULT_BOOST_VIN_PRECHARGE = 0x00188,
        [EnumDescription("Primarey-side Over Current")] FAULT_BOOST_PRIMARY_OC = 0x00189,
        [EnumDescription("Calibration Failure")] FAULT_BOOST_CAL_FAIL = 0x0018A,
        [EnumDescription("Voltage Balancing Threshold")] FAULT_BOOST_VBAL_TH = 0x0018B,
        [EnumDescription("High Vin Voltage B")] FAULT_BOOST_HIGH_VIN_V_B = 0x0018C,
        [EnumDescription("Low Vin Voltage B")] FAULT_BOOST_LOW_VIN_V_B = 0x0018D,
        [EnumDescription("High Vin Voltage C")] FAULT_BOOST_HIGH_VIN_V_C = 0x0018E,
        [EnumDescription("Low Vin Voltage C")] FAULT_BOOST_LOW_VIN_V_C = 0x0018F,

        //------------------------INVERTER B FAULTS-------------------------
        [EnumDescription("Generic Inverter B Fault")] FAULT_INVB = 0x001A0,
        /// <summary>
        /// Inverter B starts at 0x1A0, leaving the 0x190 block unused. Its layout differs from
        /// inverter A. Temperature is split into HW 0x1A1 and SW 0x1A2, the phases follow at
        /// 0x1A3-0x1A5, and their SW variants at 0x1A6-0x1A8.
        /// </summary>
        [EnumDescription("Inv B HW Temp")] FAULT_HW_INVB_TEMP = 0x001A1,
        [EnumDescription("Inv B SW Temp")] FAULT_SW_INVB_TEMP = 0x001A2,
        [EnumDescription("Inv B Phase U")] FAULT_INVB_PHASE_U = 0x001A3,
        [EnumDescription("Inv B Phase V")] FAULT_INVB_PHASE_V = 0x001A4,
        [EnumDescription("Inv B Phase W")] FAULT_INVB_PHASE_W = 0x001A5,
        [EnumDescription("SW Inv B Phase U")] FAULT_SW_INVB_PHASE_U = 0x001A6,
        [EnumDescription("SW Inv B Phase V")] FAULT_SW_INVB_PHASE_V = 0x001A7,
        [EnumDescription("SW Inv B Phase W")] FAULT_SW_INVB_PHASE_W = 0x001A8,
        [EnumDescription("Inv B DC Link")] FAULT_HW_INVB_DC_LINK_V = 0x001A9,
        [EnumDescription("SW Inv B DC Link")] FAULT_SW_INVB_DC_LINK_V = 0x001AA,

        //---------------------GENERIC VMI FAULTS--------------
        [EnumDescription("Generic VMI Fault")] FAULT_VMI = 0x001B0,
        /// <summary>
        /// VMI faults end at 0x1B6, which is 438. That is the highest fault value and stays inside
        /// the 256-511 fault range.
        /// </summary>
        [EnumDescription("VMI RMS Overload Phase U")] FAULT_VMI_RMS_OVLD_PHASE_U = 0x001B1,
        [EnumDescription("VMI RMS Overload Phase V")] FAULT_VMI_RMS_OVLD_PHASE_V = 0x001B2,
        [EnumDescription("VMI RMS Overload Phase W")] FAULT_VMI_RMS_OVLD_PHASE_W = 0x001B3,
        [EnumDescription("VMI I2T Phase U")] FAULT_VMI_I2T_PHASE_U = 0x001B4,
        [EnumDescription("VMI I2T Phase V")] FAULT_VMI_I2T_PHASE_V = 0x001B5,
        [EnumDescription("VMI I2T Phase W")] FAULT_VMI_I2T_PHASE_W = 0x001B6,

        /// Measurement Codes
        /// (Measurement codes are used to specify a broadcast message or parameter request read/response measurement)
        [EnumDescription("Generic Measurement Parameter")] MEAS = 0x00200,

        // Voltage Measurements
        [EnumDescription("Generic Voltage Measurement")] MEAS_VOLT = 0x00201,
        /// <summary>
        /// Voltage measurements run 0x201-0x20A. The subgroup's generic member is 0x201, not 0x200,
        /// because 0x200 is the category-wide MEAS. Unlike the other measurement subgroups, voltage
        /// does not start on a 0x10 boundary.
        /// </summary>
        [EnumDescription("DC Link Voltage")] MEAS_VOLT_DC_LINK = 0x00202,
        [EnumDescription("Line Volt AB")] MEAS_VOLT_LINE_AB = 0x00203,
        [EnumDescription("Line Volt BC")] MEAS_VOLT_LINE_BC = 0x00204,
        [EnumDescription("Line Volt CA")] MEAS_VOLT_LINE_CA = 0x00205,
        [EnumDescription("Volt Out AB")] MEAS_VOLT_OUT_AB = 0x00206,
        [EnumDescription("Volt Out BC")] MEAS_VOLT_OUT_BC = 0x00207,
        [EnumDescription("Volt Out CA")] MEAS_VOLT_OUT_CA = 0x00208,
        [EnumDescription("DC Volt In")] MEAS_VOLT_DC_IN = 0x00209,      // Note: Buck measurements here, not boost.
        [EnumDescription("DC Volt Out")] MEAS_VOLT_DC_OUT = 0x0020A,

        // Current Measurements
        [EnumDescription("Generic Current Measurement")] MEAS_CURR = 0x00210,
        /// <summary>
        /// Current measurements fill 0x211-0x216. The three RMS phase readings at 0x212-0x214
        /// follow the U, V, W order used by the fault codes.
        /// </summary>
        [EnumDescription("DC Link Current")] MEAS_CURR_DC_LINK = 0x00211,
        [EnumDescription("RMS Current Phase U")] MEAS_CURR_RMS_PHASE_U = 0x00212,
        [EnumDescription("RMS Current Phase V")] MEAS_CURR_RMS_PHASE_V = 0x00213,
        [EnumDescription("RMS Current Phase W")] MEAS_CURR_RMS_PHASE_W = 0x00214,
        [EnumDescription("Output Current")] MEAS_CURR_OUTPUT = 0x00215,
        [EnumDescription("Input Current")] MEAS_CURR_INPUT = 0x00216,

        // Temperature Measurements
        [EnumDescription("Generic Temperature Measurement")] MEAS_TEMP = 0x00220,
        /// <summary>
        /// The inverter A temperature is 0x221, while the B and C inverters come after the four AUX
        /// sensors at 0x226 and 0x227. Their values therefore do not follow the A, B, C order
        /// directly.
        /// </summary>
        [EnumDescription("Inverter Temp")] MEAS_TEMP_INV = 0x00221,
        [EnumDescription("AUX A Temp")] MEAS_TEMP_AUX_A = 0x00222,
        [EnumDescription("AUX B Temp")] MEAS_TEMP_AUX_B = 0x00223,
        [EnumDescription("AUX C Temp")] MEAS_TEMP_AUX_C = 0x00224,
        [EnumDescription("AUX D Temp")] MEAS_TEMP_AUX_D = 0x00225,
        [EnumDescription("Inverter B Temp")] MEAS_TEMP_INV_B = 0x00226,
        [EnumDescription("Inverter C Temp")] MEAS_TEMP_INV_C = 0x00227,

        // AFE Measurements
        [EnumDescription("Generic AFE Measurement")] MEAS_AFE = 0x00230,
        /// <summary>
        /// AFE measurements hold only line frequency 0x231 and power factor 0x232.
        /// </summary>
        [EnumDescription("Line Frequency")] MEAS_AFE_LINE_FREQ = 0x00231,
        [EnumDescription("Power Factor")] MEAS_AFE_POWER_FACTOR = 0x00232,

        // Motor Controller Measurements
        [EnumDescription("Generic Motor Measurement")] MEAS_MTR = 0x00240,
        [EnumDescription("Motor Speed")] MEAS_MTR_SPEED = 0x00241,
        [EnumDescription("Motor Temp")] MEAS_MTR_TEMP = 0x00242,
        /// <summary>
        /// The label "Brake Current" also appears on FAULT_BRK_SW_OVR_CURRENT. Because labels
        /// repeat across categories, label text alone does not identify a single member.
        /// </summary>
        [EnumDescription("Brake Current")] MEAS_MTR_BRAKE_CURRENT = 0x00243,
        [EnumDescription("Brake Temp")] MEAS_MTR_BRAKE_TEMP = 0x00244,
        [EnumDescription("Motor Power")] MEAS_MTR_POWER = 0x00245,
        /// <summary>
        /// "Motor Current" is likewise shared with FAULT_MTR_OVR_CURRENT 0x133. Only the numeric
        /// value tells the fault and the measurement apart.
        /// </summary>
        [EnumDescription("Motor Current")] MEAS_MTR_CURRENT = 0x00246,

        // Power Measurement
        [EnumDescription("Generic Power Measurement")] MEAS_PWR = 0x00250,
        /// <summary>
        /// Power readings sit in the 0x250 block, at 0x251 for input and 0x252 for output.
        /// </summary>
        [EnumDescription("Power In")] MEAS_PWR_IN = 0x00251,
        [EnumDescription("Power Out")] MEAS_PWR_OUT = 0x00252,

        /// Command Codes
        /// (Command codes are used to specify a parameter request write)
        [EnumDescription("Generic Command")] CMD = 0x00300,
        /// <summary>
        /// Commands 0x301-0x306 fill the top-level 0x300 block before the subsystem blocks start at
        /// 0x310.
        /// </summary>
        [EnumDescription("Reset Faults")] CMD_RESET_FAULTS = 0x00301,
        [EnumDescription("Run Mode")] CMD_CONTROLS_ON_OFF = 0x00302,
        [EnumDescription("Reset EEPROM")] CMD_RESET_NV_PARAMS = 0x00303,
        [EnumDescription("Reload EEPROM")] CMD_RELOAD_NV_PARAMS = 0x00304,
        [EnumDescription("Change Password")] CMD_CHANGE_PASSWORD = 0x00305,
        [EnumDescription("Control Mode")] CMD_SET_MODE = 0x00306,

        // AFE Command
        [EnumDescription("Generic AFE command")] CMD_AFE = 0x00310,
        /// <summary>
        /// AFE setpoints run 0x311-0x314. According to its label, the step load value is a duration
        /// in milliseconds.
        /// </summary>
        [EnumDescription("DC Volt Setpoint")] CMD_AFE_DC_VOLT = 0x00311,
        [EnumDescription("Real Current Setpoint")] CMD_AFE_REAL_CURR = 0x00312,
        [EnumDescription("Reactive Current Setpoint")] CMD_AFE_REACTIVE_CURR = 0x00313,
        [EnumDescription("Step Load Duration(ms)")] CMD_AFE_STEP_LOAD = 0x00314,

        // PI Command
        [EnumDescription("Generic PI Control")] CMD_PI = 0x00320,
        /// <summary>
        /// PI gains alternate per loop, with Kp on the odd value and Ki on the next even one. The
        /// loop index is therefore (value - 0x321) / 2. For example, CMD_PI_SPEED_Kp 0x327 gives
        /// (0x327 - 0x321) / 2 = 3, the fourth loop after Q, D and Voltage.
        /// </summary>
        [EnumDescription("Current Q Kp")] CMD_PI_Q_Kp = 0x00321,
        [EnumDescription("Current Q Ki")] CMD_PI_Q_Ki = 0x00322,
        [EnumDescription("Current D Kp")] CMD_PI_D_Kp = 0x00323,
        [EnumDescription("Current D Ki")] CMD_PI_D_Ki = 0x00324,
        [EnumDescription("Voltage Kp")] CMD_PI_VOLTAGE_Kp = 0x00325,
        [EnumDescription("Voltage Ki")] CMD_PI_VOLTAGE_Ki = 0x00326,
        [EnumDescription("Speed Kp")] CMD_PI_SPEED_Kp = 0x00327,
        [EnumDescription("Speed Ki")] CMD_PI_SPEED_Ki = 0x00328,
        [EnumDescription("Torque Kp")] CMD_PI_TORQUE_Kp = 0x00329,
        [EnumDescription("Torque Ki")] CMD_PI_TORQUE_Ki = 0x0032A,


        // Motor command
        [EnumDescription("Generic Motor command")] CMD_MTR = 0x00330,
        /// <summary>
        /// Motor commands are rotation 0x331 plus speed and torque setpoints 0x332 and 0x333.
        /// </summary>
        [EnumDescription("Drive Rotation")] CMD_MTR_DRV_ROT = 0x00331,
        [EnumDescription("Speed Setpoint")] CMD_MTR_SPD_SETPOINT = 0x00332,
        [EnumDescription("Torque Setpoint")] CMD_MTR_TRQ_SETPOINT = 0x00333,

        // Boost command
        [EnumDescription("Generic Boost command")] CMD_BOOST = 0x00340,
        /// <summary>
        /// Boost commands at 0x341-0x343 mirror the boost fault block's 0x40 offset from the motor
        /// block, but in the command range.
        /// </summary>
        [EnumDescription("Volt Setpoint")] CMD_BOOST_VOLT_SETPOINT = 0x00341,
        [EnumDescription("Current Setpoint")] CMD_BOOST_CUR_SETPOINT = 0x00342,
        [EnumDescription("Current Limit Setpoint")] CMD_BOOST_CUR_LIM = 0x00343,

        /// Memory Access Codes
        /// (Those codes controls access of the nv_params in memory)
        [EnumDescription("Generic Memory Access")] MEM = 0x00400,
        /// <summary>
        /// Each memory request code is odd and its response is the next even value. Write 0x401
        /// pairs with 0x402, and read 0x403 pairs with 0x404.
        /// </summary>
        [EnumDescription("Memory Write")] MEM_WR = 0x00401,
        [EnumDescription("Memory Write Response")] MEM_WR_RESP = 0x00402,
        [EnumDescription("Memory Read")] MEM_RD = 0x00403,
        [EnumDescription("Memory Read Response")] MEM_RD_RESP = 0x00404,

        /// Config Access Codes
        /// (Those codes controls access of the DSP Config in memory)
        [EnumDescription("Generic Config Access")] CFG = 0x00500,
        /// <summary>
        /// Config access repeats the memory pattern at 0x501/0x502 and 0x503/0x504. Reset 0x505 and
        /// reload 0x506 come after it with no response codes of their own.
        /// </summary>
        [EnumDescription("Config Write")] CFG_WR = 0x00501,
        [EnumDescription("Config Write Response")] CFG_WR_RESP = 0x00502,
        [EnumDescription("Config Read")] CFG_RD = 0x00503,
        [EnumDescription("Config Read Response")] CFG_RD_RESP = 0x00504,
        [EnumDescription("Config Reset")] CFG_RESET = 0x00505,
        [EnumDescription("Config Reload")] CFG_RELOAD = 0x00506,

        /// Version Information Codes
        [EnumDescription("Generic Version Parameter")] VER = 0x00600,
        /// <summary>
        /// Version codes 0x601-0x603 cover DSP software, FPGA firmware and hardware revision.
        /// </summary>
        [EnumDescription("DSP Software Version")] VER_DSP_SW = 0x00601,
        [EnumDescription("FPGA Firmware Version")] VER_FPGA_FW = 0x00602,
        [EnumDescription("Hardware Version")] VER_HW_REV = 0x00603,

        /// Illegal Code
        /// (This code is used to indicate an error in the message format)
        // Illegal Messages
        [EnumDescription("Illegal Message")] ILLEGAL_MESSAGE = 0xFF00,
        /// <summary>
        /// The value is computed as ILLEGAL_MESSAGE + 0x01, which is 0xFF00 + 1 = 0xFF01 (65281),
        /// so changing ILLEGAL_MESSAGE moves it too. NOT_DEFINED at 0xFFFF is 65535, the largest
        /// member, well above every category code.
        /// </summary>
        [EnumDescription("Illegal Message Type")] ILLEGAL_MESSAGE_ERROR = ILLEGAL_MESSAGE + 0x01,
        //------------------------UNDEFINED-------------------------
        [EnumDescription("Unknown Type")] NOT_DEFINED = 0xFFFF,
    }
}
