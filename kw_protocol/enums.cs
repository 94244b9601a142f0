/*
 * Gives the byte codes that the protocol classes and the form share: setpoint numbers for the 0x02
 * write, alarm bit positions for FF00, modes for property 0x01, Modbus baud codes, dry-contact
 * nibble codes for FF73 and 0x0E, and the ID card frame type bytes.
 */
namespace kw_protocol
{
    // Setpoint numbers: each value is the number of the setpoint box that it fills.
    public enum ENUM_SETPOINT_NAME : byte
    {
        Указание_КСС = 0x01,
        Указание_Затрат = 0x0C,
        Факт_ПНВ = 0x16,
        Напряжение_сети = 0x29,
        Выбор_типа_сети = 0x2A,
        ОФ_частоты = 0x2E,
        Кол_загружаем_ДГУ = 0x2F,
        Направление_чередования = 0x3A,
        Чередование_фаз = 0x3B,
    }

    // Alarm n sets bit n of the FF00 fault status.
    public enum ENUM_ALARM_NAME
    {
        /// <summary>
        /// Numbered from 0 in order, so inserting a member moves the FF00 bit of every later alarm.
        /// </summary>
        Перегрузка,
        Перегрев,
        Низкий_заряд_батареи,
        Сеть_вне_допуска,
        Отказ_вентилятора,
    }

    public enum ENUM_MODE : byte
    {
        Выключен,
        Онлайн,
        Байпас,
        Эко,
    }

    public enum ENUM_MB_BAUD : byte
    {
        Baud_9600,
        Baud_19200,
        Baud_38400,
        Baud_57600,
        Baud_115200,
    }

    public enum ENUM_DRY_CONTACT_INPUT_FUNCTION : byte
    {
        /// <summary>
        /// Codes start at 1, so a nibble of 0 casts to an unnamed value.
        /// </summary>
        Аварийное_отключение = 1,
        Переход_на_байпас,
        Работа_от_генератора,
        Внешняя_авария,
    }

    public enum ENUM_DRY_CONTACT_OUTPUT_FUNCTION : byte
    {
        Авария = 1,
        Работа_от_батареи,
        Низкий_заряд_батареи,
        Работа_на_байпасе,
    }

    public enum ENUM_ID_CARD_PART : byte
    {
        Часть_1 = 0x04,
        Часть_2,
        Часть_3,
        Часть_4,
        Часть_5,
    }
}
