/* Stand-in for the runtime's native StudioToolkit.dll: the layouts shared with the managed
 * toolkit (StudioToolkitWrapper mirrors them with explicit offsets, StudioToolkitNet's StudioVariable.CVar is
 * the same 8 bytes).
 * Strings are UTF-16 (uint16_t), never wchar_t. */
#ifndef STUDIOTOOLKIT_H
#define STUDIOTOOLKIT_H
#include <stdint.h>

typedef uint16_t u16;

/* One tag: m_nVar is the tag number (0 = unknown), m_nIndex an array index, m_nVal1 unused. */
typedef struct { int16_t m_nVar; int16_t m_nIndex; int32_t m_nVal1; } CVar;

typedef struct { uint32_t dwLowDateTime; uint32_t dwHighDateTime; } FILETIME;

typedef struct { uint32_t length; u16 text[256]; } BufferValue;

/* One alarm of one tag and limit; the tag number is at 0 and the comment at 684. */
typedef struct {
    uint16_t tagId;          /*   0 */
    uint16_t type;           /*   2  AlarmType: HiHi 1, Hi 2, Lo 4, LoLo 8 */
    int32_t ackReq;          /*   4 */
    int32_t active;          /*   8 */
    uint32_t priority;       /*  12 */
    uint32_t group;          /*  16 */
    int32_t bias;            /*  20 */
    uint32_t colorBG;        /*  24 */
    uint32_t colorFG;        /*  28 */
    double value;            /*  32 */
    double previousValue;    /*  40 */
    FILETIME startTime;      /*  48 */
    FILETIME ackTime;        /*  56 */
    FILETIME stopTime;       /*  64 */
    FILETIME eventTime;      /*  72 */
    int32_t eventState;      /*  80  AlarmState of the last transition: On 0, Ack 1, Off 2 */
    int32_t reserved;        /*  84 */
    u16 tagName[64];         /*  88 */
    u16 message[128];        /* 216 */
    u16 selection[32];       /* 472 */
    u16 userName[32];        /* 536 */
    u16 station[32];         /* 600 */
    u16 substate[10];        /* 664 */
    BufferValue comment;     /* 684 */
    u16 userFullName[64];    /* 1200, size 1328 */
} CAlarmItem;

/* A change of a subscribed var queues a copy of its message to the task. */
typedef struct { int32_t task; uint32_t msg; uint32_t wParam; uint32_t lParam; int32_t extra; int32_t reserved; } CUniMessage;

/* An expression's result: type 0 number, 1 text, -1 error. */
typedef struct { int32_t type; int32_t status; double number; u16 text[256]; } CMathValue;

/* Trend buffer (little-endian): int32 groups = 1, int32 tagCount, then per tag
 * { int32 len, len UTF-16 chars of the name, int32 found, int32 hasMore, int32 n, n x { int64 FILETIME, double } }. */

#endif
