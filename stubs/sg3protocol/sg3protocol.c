/* Stand-in for libsg3protocol, the native library through which the app talks to the transmitter's
 * co-processor (CP). A plain CP: it keeps what the app tells it and answers the getters from that state.
 * Every function is the one CPApi.cs declares, with its ABI (byte enums as uint8_t, int enums as int,
 * out parameters as pointers, callbacks void(int id, void *payload)).
 *
 * Settings, environment variables read by initLibSG3 (each initLibSG3 powers the CP up afresh):
 *   SG3_INPUT_FILE        text file of the transmitter's physical inputs and of telemetry, read as it grows
 *                         (unset: no inputs)
 *   SG3_FIRMWARE_VERSION  firmware version major.minor.build (default 2.3.0, the version the app supports)
 *   SG3_SERIAL_NUMBER     serial number (default STANDIN00001)
 *   SG3_PRODUCT_CODE      product code 0-255 (default 1)
 *   SG3_FACTORY_MODE      1: the CP is in factory mode (default 0)
 *   SG3_PRESENT           0: no CP answers on the link, initLibSG3 fails with NO_RESPONSE (default 1)
 *   SG3_PROTOCOL_VERSION  the CP's SG3 protocol version (default 1, the library's own; another one is a mismatch)
 *   SG3_REFUSE_MODEL      1: the CP refuses every model dump, pushModelDump fails (default 0)
 *
 * Input file: one command a line, words apart by blanks, numbers decimal or 0x-hex, '#' starts a comment.
 *   stick steering|throttle|knob <value>  analog input, also its raw calibration reading (centre 1500, or the
 *                                         calibrated neutral); reaching or crossing the centre sends STICKCENTER.
 *                                         As a percent of its travel (500 each side, or the calibrated one) it is
 *                                         servo output 0, 1 or 2; getOutputValue gives the wheel's for
 *                                         TX_BATT_VOLTAGE and the throttle's for RX_BATT_VOLTAGE, as the app reads them
 *   trim <control> up|down                a trim click: the trim of the current drive mode moves by its steps
 *                                         (setTrimSteps, 1 if unset) within -100..100; sends TRIMCHANGED
 *   button <control> press|release        sends BUTTONPRESSED with the position: 0 pressed, 1 released; a switch
 *                                         made toggle (setSwitchIsToggle) flips on each press instead
 *   drivemode <position>                  the drive-mode switch at position 0-4; the drive mode is that entry of
 *                                         the drive-mode table (setDriveModeTable); sends DRIVEMODECHANGED
 *   telemetry qos <A> <B> <L> <R> <F> <H> <volts>
 *   telemetry rpm <microseconds> <packvolts> <temperature>
 *   telemetry esc <rpm> <volts> <tempFET> <current> <tempBEC> <currentBEC> <voltsBEC> <throttle> <power>
 *   telemetry <byte> <byte>...            any packet of up to 16 bytes, the first being the sensor type
 *   A telemetry packet (16 bytes, the named forms laid out as TelemetryQos/Rpm/EscEvent) goes to the telemetry
 *   callback with its sensor type as id, while RF is enabled.
 *   <control> is A..K, DR or B0 (ECPSIDS.TRIM_A..TRIM_K, TRIM_DR, ST_B0), ROLLER (ID_TRIM_ROLLER), steering or
 *   throttle (ID_WHEEL_STICK, ID_THROTTLE_STICK: a click of the wheel or the trigger) or a number (any ECPSIDS).
 *
 * Firmware file (.sax) for updateUsingSaxFile: "SAX <major>.<minor>.<build>" on its first line, the image after
 * it. The CP takes it in bootloader mode (executeBootloader) and then runs the new version, also after a later
 * initLibSG3 while SG3_FIRMWARE_VERSION stays as it was.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

enum { SG3ERR_SUCCESS = 0, SG3ERR_INVALID_PARAMETERS = -1, SG3ERR_UNKNOWN_FIELD = -7, SG3ERR_OPERATION_FAILED = -9,
       SG3ERR_NOT_SAX_FILE = -11, SG3ERR_CORRUPTED_SAX_FILE = -12, SG3ERR_NO_RESPONSE = -22 };
enum { EV_TRIM = 1, EV_DRIVE_MODE = 4, EV_BUTTON = 5, EV_CENTER = 6 };                        /* EEventId */
enum { RFSTATE_BOOT, RFSTATE_BINDING, RFSTATE_BOUND };                                        /* EBindState */
enum { FW_MODE_BOOTLOADER = 1, FW_MODE_APP = 2 };                                             /* FWMode */
enum { FRAMERATE_11_MS = 4, FRAMERATE_22_MS = 8, BIND_DSMR_22MS = 9 };                        /* EFrameRate, BindType */
enum { ID_WHEEL_STICK = 0x40, ID_THROTTLE_STICK, TX_BATT_VOLTAGE = 0x43, RX_BATT_VOLTAGE, ID_SWITCH_E = 0x52,
       ID_SWITCH_H, ID_SWITCH_I, ID_TRIM_A = 108, ID_TRIM_B, ID_TRIM_C, ID_TRIM_D, ID_TRIM_F, ID_TRIM_G,
       ID_TRIM_ROLLER = 0x7A, TRIM_J, TRIM_K, TRIM_DR, ST_B0 };                                        /* ECPSIDS */
enum { NDM = 5, NSERVO = 16, CENTER = 1500, BIND_MS = 1000 };

typedef void (*sg3_callback)(int id, void *payload);
typedef void (*progress_callback)(float progress);
typedef struct { uint32_t version; uint64_t switches; int16_t channels[12]; } glue_data;   /* GlueData */

static struct
{
    char serial[33];
    uint8_t product, fw[3], fw_mode, factory, protocol, refuse_model, model_match, dump_open;
    uint8_t bind_state, bind_type, asked_bind_type, frame_rate, rf_on;
    int64_t bind_started;
    int16_t analog[3];                                      /* steering, throttle, knob */
    int16_t cal[4][3];                                      /* by glue index: max, min, neutral */
    uint8_t dm_switch, dm_table[NDM], dm_pos, dm;
    struct
    {
        int16_t subtrim, high, low, speed[NDM];
        uint8_t reverse, speed_otf, trim_id, source, vsource;
    } servo[NSERVO];
    struct                                                  /* by ECPSIDS */
    {
        int16_t trim[NDM], expo[NDM][2], curve_points[NDM], curve_x[NDM][7], curve_y[NDM][7];
        uint8_t trim_steps[NDM], curve_type[NDM], common, control[5], toggle, position, expo_otf, alarm;
        uint8_t mix_input, mix_trim, mix_out, mix_switch;
        int16_t mix_right, mix_left;
        uint16_t mix_positions, mix_modes;
    } dev[256];
    struct                                                  /* by drive mode */
    {
        int16_t throttle, brake, moa_rear, ramp, steer_left, steer_right, abs_point, abs_width, aws_right, aws_left;
        uint8_t abs_pulses, abs_delay, abs_on, traction_on, aws_trim, avc_on;
        int8_t avc_sg, avc_tg, avc_sp;
        int aws_mode;
    } mode[NDM];
    uint8_t throttle_otf, brake_otf, steer_otf, override_otf, ross_otf, idle_otf, idle_value, moa_otf, traction_otf;
    uint8_t avc_on, avc_otf[3];
    int16_t override_rate, traction_cutoff;
    int moa, ibrake, ross, dual, aws;                       /* servo of each function, -1 while off */
} st;

static pthread_mutex_t mx = PTHREAD_MUTEX_INITIALIZER;
static char flashed_over[32];                               /* SG3_FIRMWARE_VERSION when the firmware was updated */
static uint8_t flashed[3];
static sg3_callback event_cb, telemetry_cb;
static pthread_t reader_thread;
static volatile int reading;
static char input_path[4096];

#define CHECK(c) if (!(c)) return SG3ERR_INVALID_PARAMETERS
#define DO(...) { pthread_mutex_lock(&mx); __VA_ARGS__; pthread_mutex_unlock(&mx); return SG3ERR_SUCCESS; }
#define M(m) st.mode[m]
#define D(id) st.dev[id]
#define S(s) st.servo[s]

static int64_t now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000 + t.tv_nsec / 1000000;
}

static void power_up(void)
{
    const char *s;
    pthread_mutex_lock(&mx);
    memset(&st, 0, sizeof st);
    snprintf(st.serial, sizeof st.serial, "%s", (s = getenv("SG3_SERIAL_NUMBER")) ? s : "STANDIN00001");
    st.product = (s = getenv("SG3_PRODUCT_CODE")) ? atoi(s) : 1;
    if (!(s = getenv("SG3_FIRMWARE_VERSION")) || sscanf(s, "%hhu.%hhu.%hhu", &st.fw[0], &st.fw[1], &st.fw[2]) != 3)
        st.fw[0] = 2, st.fw[1] = 3, st.fw[2] = 0;
    if (flashed[0] | flashed[1] | flashed[2] && !strcmp(flashed_over, s ? s : ""))
        memcpy(st.fw, flashed, 3);
    st.factory = (s = getenv("SG3_FACTORY_MODE")) && atoi(s);
    st.protocol = (s = getenv("SG3_PROTOCOL_VERSION")) ? atoi(s) : 1;
    st.refuse_model = (s = getenv("SG3_REFUSE_MODEL")) && atoi(s);
    st.fw_mode = FW_MODE_APP;
    st.rf_on = 1;
    st.frame_rate = FRAMERATE_11_MS;
    for (int i = 0; i < 3; i++) st.analog[i] = CENTER;
    for (int i = 0; i < NDM; i++) st.dm_table[i] = i;
    st.moa = st.ibrake = st.ross = st.dual = st.aws = -1;
    pthread_mutex_unlock(&mx);
}

/* ---- Physical inputs and telemetry from the input file ---- */

static void notify(sg3_callback cb, int id, void *payload)
{
    if (cb) cb(id, payload);
}

static int num(const char *s) { return (int)strtol(s, NULL, 0); }

static int control(const char *name)
{
    static const struct { const char *name; uint8_t id; } names[] = {
        { "A", ID_TRIM_A }, { "B", ID_TRIM_B }, { "C", ID_TRIM_C }, { "D", ID_TRIM_D }, { "E", ID_SWITCH_E },
        { "F", ID_TRIM_F }, { "G", ID_TRIM_G }, { "H", ID_SWITCH_H }, { "I", ID_SWITCH_I }, { "J", TRIM_J },
        { "K", TRIM_K }, { "DR", TRIM_DR }, { "B0", ST_B0 }, { "ROLLER", ID_TRIM_ROLLER }, { "steering", ID_WHEEL_STICK },
        { "throttle", ID_THROTTLE_STICK } };
    for (size_t i = 0; i < sizeof names / sizeof names[0]; i++)
        if (!strcmp(name, names[i].name)) return names[i].id;
    return num(name) & 0xFF;
}

static int percent(int i)                                   /* an analog input as a percent of its travel */
{
    int16_t *cal = st.cal[3 - i];
    int c = cal[0] != cal[1] ? cal[2] : CENTER, v = st.analog[i];
    int travel = cal[0] == cal[1] ? 500 : v > c ? cal[0] - c : c - cal[1];
    return travel > 0 ? (v - c) * 100 / travel : 0;
}

static int stick(const char *which, int v)
{
    static const char *names[] = { "steering", "throttle", "knob" };
    for (int i = 0; i < 3; i++)
    {
        if (strcmp(which, names[i])) continue;
        pthread_mutex_lock(&mx);
        int16_t *cal = st.cal[3 - i];                       /* glue index: steering 3, throttle 2, knob 1 */
        int c = cal[0] != cal[1] ? cal[2] : CENTER, old = st.analog[i];
        st.analog[i] = v;
        uint8_t ev[2] = { ID_WHEEL_STICK + i, D(ID_WHEEL_STICK + i).alarm };   /* CenterReportEvent */
        pthread_mutex_unlock(&mx);
        if (v != old && (v == c || (old < c && v > c) || (old > c && v < c))) notify(event_cb, EV_CENTER, ev);
        return 1;
    }
    return 0;
}

static void trim(uint8_t id, int dir)
{
    pthread_mutex_lock(&mx);
    int m = D(id).common ? 0 : st.dm, steps = D(id).trim_steps[st.dm] ? D(id).trim_steps[st.dm] : 1;
    if (D(id).control[2]) dir = -dir;                       /* reversed */
    int v = D(id).trim[m] + dir * steps;
    D(id).trim[m] = v = v > 100 ? 100 : v < -100 ? -100 : v;
    pthread_mutex_unlock(&mx);
    struct { uint8_t id; int8_t dir; int16_t value; int8_t percent; } ev = { id, dir, v, v };   /* TrimEvent */
    notify(event_cb, EV_TRIM, &ev);
}

static void button(uint8_t id, int press)
{
    pthread_mutex_lock(&mx);
    int toggle = D(id).toggle;
    if (toggle && press) D(id).position ^= 1;
    else if (!toggle) D(id).position = press;
    uint8_t ev[2] = { id, !D(id).position };                /* ButtonEvent */
    pthread_mutex_unlock(&mx);
    if (press || !toggle) notify(event_cb, EV_BUTTON, ev);
}

static void put16(uint8_t *p, int at, int v) { int16_t x = v; memcpy(p + at, &x, 2); }

static int telemetry(char **w, int n)
{
    uint8_t p[16] = { 0 };
    if (n == 8 && !strcmp(w[0], "qos"))                     /* TelemetryQosEvent */
    {
        p[0] = 0x7F;
        for (int i = 0; i < 7; i++) put16(p, 2 + 2 * i, num(w[1 + i]));
    }
    else if (n == 4 && !strcmp(w[0], "rpm"))                /* TelemetryRpmEvent */
    {
        p[0] = 0x7E;
        for (int i = 0; i < 3; i++) put16(p, 2 + 2 * i, num(w[1 + i]));
    }
    else if (n == 10 && !strcmp(w[0], "esc"))               /* TelemetryEscEvent */
    {
        p[0] = 0x20;
        for (int i = 0; i < 5; i++) put16(p, 2 + 2 * i, num(w[1 + i]));
        for (int i = 0; i < 4; i++) p[12 + i] = num(w[6 + i]);
    }
    else if (n >= 1 && n <= 16 && w[0][0] >= '0' && w[0][0] <= '9')
        for (int i = 0; i < n; i++) p[i] = num(w[i]);
    else
        return 0;
    pthread_mutex_lock(&mx);
    int on = st.rf_on;
    pthread_mutex_unlock(&mx);
    if (on) notify(telemetry_cb, p[0], p);
    return 1;
}

static void input(char *line)
{
    char *w[20];
    int n = 0, ok = 0;
    for (char *t = strtok(line, " \t\r\n"); t && *t != '#' && n < 20; t = strtok(NULL, " \t\r\n")) w[n++] = t;
    if (n == 0) return;
    if (n == 3 && !strcmp(w[0], "stick")) ok = stick(w[1], num(w[2]));
    else if (n == 3 && !strcmp(w[0], "trim") && (!strcmp(w[2], "up") || !strcmp(w[2], "down")))
        trim(control(w[1]), w[2][0] == 'u' ? 1 : -1), ok = 1;
    else if (n == 3 && !strcmp(w[0], "button") && (!strcmp(w[2], "press") || !strcmp(w[2], "release")))
        button(control(w[1]), w[2][0] == 'p'), ok = 1;
    else if (n == 2 && !strcmp(w[0], "drivemode") && (unsigned)num(w[1]) < NDM)
    {
        pthread_mutex_lock(&mx);
        st.dm_pos = num(w[1]);
        uint8_t ev = st.dm = st.dm_table[st.dm_pos];        /* DriveModeEvent */
        pthread_mutex_unlock(&mx);
        notify(event_cb, EV_DRIVE_MODE, &ev);
        ok = 1;
    }
    else if (!strcmp(w[0], "telemetry")) ok = telemetry(w + 1, n - 1);
    if (!ok) fprintf(stderr, "sg3protocol: input not understood: %s\n", w[0]);
}

static void *read_inputs(void *unused)
{
    FILE *f = NULL;
    char line[512];
    while (reading)
    {
        if (!f) f = fopen(input_path, "r");
        long at = f ? ftell(f) : 0;
        if (f && fgets(line, sizeof line, f))
        {
            if (strchr(line, '\n')) { input(line); continue; }
            fseek(f, at, SEEK_SET);                         /* a line still being written */
        }
        else if (f)
            clearerr(f);
        usleep(20000);
    }
    if (f) fclose(f);
    return unused;
}

/* ---- Library level ---- */

void termLibSG3(void)
{
    if (reading)
    {
        reading = 0;
        pthread_join(reader_thread, NULL);
    }
    event_cb = telemetry_cb = NULL;
}

int initLibSG3(const char *portName, int baudrate, sg3_callback eventCallback, sg3_callback telemetryCallback)
{
    const char *path = getenv("SG3_INPUT_FILE"), *present = getenv("SG3_PRESENT");
    termLibSG3();
    if (present && !atoi(present)) return SG3ERR_NO_RESPONSE;
    power_up();
    event_cb = eventCallback;
    telemetry_cb = telemetryCallback;
    if (path && *path)
    {
        snprintf(input_path, sizeof input_path, "%s", path);
        reading = 1;
        pthread_create(&reader_thread, NULL, read_inputs, NULL);
    }
    return SG3ERR_SUCCESS;
}

int getSG3SurfaceLibraryVersion(uint8_t *maj, uint8_t *min, uint8_t *bld) DO(*maj = 1, *min = 0, *bld = 0)
int getSG3ProtocolVersion(uint8_t *version, uint8_t local) DO(*version = local ? 1 : st.protocol)
int getFieldIDProtocolVersion(uint8_t *version, uint8_t local) DO(*version = 1)

/* ---- Device information ---- */

int getSerialNumber(char *buffer, int len) DO(strncpy(buffer, st.serial, len))
int getProductCode(uint8_t *value) DO(*value = st.product)
int getFirmwareMajorVersion(uint8_t *value) DO(*value = st.fw[0])
int getFirmwareMinorVersion(uint8_t *value) DO(*value = st.fw[1])
int getFirmwareBuildVersion(uint8_t *value) DO(*value = st.fw[2])
int getRFPID(char *buffer, int len) DO(strncpy(buffer, "001", len))

/* ---- Radio binding: a bind completes BIND_MS after startBind, with the type set by setBindType, or else the
 * one of the frame rate (the frame-rate codes are the bind-type codes, but 22 ms binds as DsmR22ms) ---- */

static void bind_progress(void)
{
    if (st.bind_state != RFSTATE_BINDING || now_ms() - st.bind_started < BIND_MS) return;
    st.bind_state = RFSTATE_BOUND;
    st.bind_type = st.asked_bind_type ? st.asked_bind_type
                 : st.frame_rate == FRAMERATE_22_MS ? BIND_DSMR_22MS : st.frame_rate;
}

int startBind(void) DO(st.bind_state = RFSTATE_BINDING, st.bind_type = 0, st.bind_started = now_ms())
int getBindStatus(uint8_t *status) DO(bind_progress(), *status = st.bind_state)
int getBindType(uint8_t *type) DO(bind_progress(), *type = st.bind_type)
int setBindType(uint8_t type) DO(st.asked_bind_type = type)
int setFrameRate(uint8_t value) DO(st.frame_rate = value)
int enableRFCommunications(uint8_t enabled) DO(st.rf_on = enabled != 0)

/* ---- Factory calibration ---- */

int getGlueData(glue_data *data)
DO(memset(data, 0, sizeof *data), data->version = 1, data->channels[1] = st.analog[2], data->channels[2] = st.analog[1],
   data->channels[3] = st.analog[0])

int setCalibration(uint8_t index, int16_t max, int16_t min, int16_t neutral)
{
    CHECK(index < 4);
    DO(st.cal[index][0] = max, st.cal[index][1] = min, st.cal[index][2] = neutral)
}

int isFactoryMode(void) { return st.factory; }

/* ---- Firmware ---- */

int executeBootloader(void) DO(st.fw_mode = FW_MODE_BOOTLOADER)

int getFWMode(void)
{
    pthread_mutex_lock(&mx);
    int mode = st.fw_mode;
    pthread_mutex_unlock(&mx);
    return mode;
}

int updateUsingSaxFile(const char *contents, int size, progress_callback progress)
{
    char head[32];
    uint8_t v[3];
    if (getFWMode() != FW_MODE_BOOTLOADER) return SG3ERR_OPERATION_FAILED;
    if (size < 4 || memcmp(contents, "SAX ", 4)) return SG3ERR_NOT_SAX_FILE;
    snprintf(head, sizeof head, "%.*s", size < 31 ? size : 31, contents);
    if (sscanf(head, "SAX %hhu.%hhu.%hhu", &v[0], &v[1], &v[2]) != 3) return SG3ERR_CORRUPTED_SAX_FILE;
    for (int done = 0; done < size; )                      /* written in blocks of 1 KiB */
    {
        done += size - done < 1024 ? size - done : 1024;
        if (progress) progress(100.0f * done / size);
    }
    const char *s = getenv("SG3_FIRMWARE_VERSION");
    snprintf(flashed_over, sizeof flashed_over, "%s", s ? s : "");
    DO(memcpy(flashed, v, 3), memcpy(st.fw, v, 3), st.fw_mode = FW_MODE_APP)
}

/* ---- Model match, drive modes, switches ---- */

int setModelMatchID(uint8_t value) DO(st.model_match = value)
int getModelMatchID(uint8_t *value) DO(*value = st.model_match)
int setDriveModeSwitch(uint8_t id) DO(st.dm_switch = id)
int setDriveModeTable(const uint8_t *table) DO(memcpy(st.dm_table, table, NDM), st.dm = st.dm_table[st.dm_pos])
int getCurrentDriveMode(uint8_t *mode) DO(*mode = st.dm)
int setSwitchIsToggle(uint8_t id, int value) DO(D(id).toggle = value != 0)

/* ---- Servo outputs, in percent: channels 0-2 follow steering, throttle and knob (reversed if set), the others
 * rest at the centre ---- */

int getOutputValue(uint8_t device, int16_t *value)
{
    if (device != TX_BATT_VOLTAGE && device != RX_BATT_VOLTAGE) return SG3ERR_UNKNOWN_FIELD;
    DO(*value = percent(device - TX_BATT_VOLTAGE))
}

int getAllChannelMonitorData(uint16_t *channels)
{
    pthread_mutex_lock(&mx);
    for (int i = 0; i < NSERVO; i++)
    {
        int v = i < 3 ? percent(i) : 0;
        channels[i] = S(i).reverse ? -v : v;
    }
    pthread_mutex_unlock(&mx);
    return SG3ERR_SUCCESS;
}

int setServoSubTrim(uint8_t s, int16_t value) { CHECK(s < NSERVO); DO(S(s).subtrim = value) }
int setServoTravelLimitHigh(uint8_t s, int16_t value) { CHECK(s < NSERVO); DO(S(s).high = value) }
int setServoTravelLimitLow(uint8_t s, int16_t value) { CHECK(s < NSERVO); DO(S(s).low = value) }
int setServoReverse(uint8_t s, uint8_t value) { CHECK(s < NSERVO); DO(S(s).reverse = value != 0) }
int setChannelCurveType(uint8_t id, uint8_t m, uint8_t type) { CHECK(m < NDM); DO(D(id).curve_type[m] = type) }
int setExpoOTFId(uint8_t id, uint8_t dev) DO(D(id).expo_otf = dev)
int setExpoRates(uint8_t id, uint8_t m, int16_t right, int16_t left)
{
    CHECK(m < NDM);
    DO(D(id).expo[m][0] = right, D(id).expo[m][1] = left)
}
int getExpoRates(uint8_t id, uint8_t m, int16_t *right, int16_t *left)
{
    CHECK(m < NDM);
    DO(*right = D(id).expo[m][0], *left = D(id).expo[m][1])
}

/* points: the point count in its low 4 bits, flags above */
int setChannelCurve(uint8_t id, uint8_t m, int16_t points, const int16_t *x, const int16_t *y)
{
    int n = points & 0x0F;
    CHECK(m < NDM && n <= 7);
    DO(D(id).curve_points[m] = points, memcpy(D(id).curve_x[m], x, n * 2), memcpy(D(id).curve_y[m], y, n * 2))
}

int setServoSpeedValue(uint8_t s, uint8_t m, int16_t speed) { CHECK(s < NSERVO && m < NDM); DO(S(s).speed[m] = speed) }
int getServoSpeedValue(uint8_t s, uint8_t m, int16_t *speed)
{
    CHECK(s < NSERVO && m < NDM);
    DO(*speed = S(s).speed[m])
}
int setServoSpeedOTFId(uint8_t s, uint8_t dev) { CHECK(s < NSERVO); DO(S(s).speed_otf = dev) }
int setServoTrimId(uint8_t s, uint8_t trim) { CHECK(s < NSERVO); DO(S(s).trim_id = trim) }
int setServoSourceId(uint8_t s, uint8_t dev) { CHECK(s < NSERVO); DO(S(s).source = dev) }
int setServoVSource(uint8_t s, uint8_t vsource) { CHECK(s < NSERVO); DO(S(s).vsource = vsource) }
int resetAuxChannelToDefaults(uint8_t s) { CHECK(s < NSERVO); DO(memset(&S(s), 0, sizeof S(s))) }

/* ---- Trims: a common trim keeps one value for every drive mode ---- */

int setTrimCommonMode(uint8_t id, uint8_t common) DO(D(id).common = common != 0)

int setTrimControl(uint8_t id, uint8_t positions, uint8_t momentary, uint8_t reversed, uint8_t cyclic, uint8_t linear)
DO(D(id).control[0] = positions, D(id).control[1] = momentary, D(id).control[2] = reversed,
   D(id).control[3] = cyclic, D(id).control[4] = linear)

int setTrimSteps(uint8_t id, uint8_t m, uint8_t steps) { CHECK(m < NDM); DO(D(id).trim_steps[m] = steps) }
int getTrimCurrentValue(uint8_t id, uint8_t m, int16_t *value)
{
    CHECK(m < NDM);
    DO(*value = D(id).trim[D(id).common ? 0 : m])
}
int setTrimCurrentValue(uint8_t id, uint8_t m, int16_t value)
{
    CHECK(m < NDM);
    DO(D(id).trim[D(id).common ? 0 : m] = value)
}

/* ---- Mixes ---- */

int setPMixButtonActivation(uint8_t mix, uint8_t sw, uint16_t positions)
DO(D(mix).mix_switch = sw, D(mix).mix_positions = positions)
int setPMixDriveModeActivation(uint8_t mix, uint16_t modes) DO(D(mix).mix_modes = modes)

int setPMix(uint8_t mix, uint8_t input, uint8_t trimIncluded, uint8_t out, int16_t right, int16_t left)
DO(D(mix).mix_input = input, D(mix).mix_trim = trimIncluded, D(mix).mix_out = out,
   D(mix).mix_right = right, D(mix).mix_left = left)

/* ---- Throttle, brake, steering ---- */

int setThrottleRate(uint8_t m, int16_t rate) { CHECK(m < NDM); DO(M(m).throttle = rate) }
int getThrottleRate(uint8_t m, int16_t *rate) { CHECK(m < NDM); DO(*rate = M(m).throttle) }
int setBrakeRate(uint8_t m, int16_t rate) { CHECK(m < NDM); DO(M(m).brake = rate) }
int getBrakeRate(uint8_t m, int16_t *rate) { CHECK(m < NDM); DO(*rate = M(m).brake) }
int setThrottleRateOTFId(uint8_t dev) DO(st.throttle_otf = dev)
int setBrakeRateOTFId(uint8_t dev) DO(st.brake_otf = dev)
int setSteeringOverrideRate(int16_t rate) DO(st.override_rate = rate)
int setSteeringOverrideOTFId(uint8_t dev) DO(st.override_otf = dev)
int setROSSOTFId(uint8_t dev) DO(st.ross_otf = dev)
int setSteeringRates(uint8_t m, int16_t left, int16_t right)
{
    CHECK(m < NDM);
    DO(M(m).steer_left = left, M(m).steer_right = right)
}
int getSteeringRates(uint8_t m, int16_t *left, int16_t *right)
{
    CHECK(m < NDM);
    DO(*left = M(m).steer_left, *right = M(m).steer_right)
}
int setSteeringRateOTFId(uint8_t dev) DO(st.steer_otf = dev)

/* ---- Idle up, MOA, ABS, traction, brakes, ROSS, dual steering ---- */

int setIdleUpOTFId(uint8_t dev) DO(st.idle_otf = dev)
int setIdleUpValue(uint8_t value) DO(st.idle_value = value)
int enableMOA(uint8_t s) DO(st.moa = s)
int disableMOA(void) DO(st.moa = -1)
int setMoaOTFId(uint8_t dev) DO(st.moa_otf = dev)
int setMoaRearRate(uint8_t m, int16_t value) { CHECK(m < NDM); DO(M(m).moa_rear = value) }
int getMoaRearRate(uint8_t m, int16_t *value) { CHECK(m < NDM); DO(*value = M(m).moa_rear) }

int setABSParameters(uint8_t m, uint8_t pulses, int16_t point, int16_t width, uint8_t delay)
{
    CHECK(m < NDM);
    DO(M(m).abs_pulses = pulses, M(m).abs_point = point, M(m).abs_width = width, M(m).abs_delay = delay)
}

int setAbsEnabled(uint8_t m, uint8_t enabled) { CHECK(m < NDM); DO(M(m).abs_on = enabled != 0) }
int setTractionEnabled(uint8_t m, uint8_t enabled) { CHECK(m < NDM); DO(M(m).traction_on = enabled != 0) }
int setTractionCutoffPct(int16_t value) DO(st.traction_cutoff = value)
int setTractionRampRate(uint8_t m, int16_t value) { CHECK(m < NDM); DO(M(m).ramp = value) }
int getTractionRampRate(uint8_t m, int16_t *value) { CHECK(m < NDM); DO(*value = M(m).ramp) }
int setTractionOTFId(uint8_t dev) DO(st.traction_otf = dev)
int enableIndependentBrake(uint8_t s) DO(st.ibrake = s)
int disableIndependentBrake(void) DO(st.ibrake = -1)
int enableROSS(uint8_t s) DO(st.ross = s)
int disableROSS(void) DO(st.ross = -1)
int enableDualSteering(uint8_t s) DO(st.dual = s)
int disableDualSteering(void) DO(st.dual = -1)

/* ---- AWS, AVC ---- */

int enableAWS(uint8_t s) DO(st.aws = s)
int disableAWS(void) DO(st.aws = -1)

int setAWSSettings(uint8_t m, int awsMode, uint8_t trim, int16_t right, int16_t left)
{
    CHECK(m < NDM);
    DO(M(m).aws_mode = awsMode, M(m).aws_trim = trim, M(m).aws_right = right, M(m).aws_left = left)
}

int getAWSSettings(uint8_t m, int *awsMode, uint8_t *trim, int16_t *right, int16_t *left)
{
    CHECK(m < NDM);
    DO(*awsMode = M(m).aws_mode, *trim = M(m).aws_trim, *right = M(m).aws_right, *left = M(m).aws_left)
}

int enableAVC(void) DO(st.avc_on = 1)
int disableAVC(void) DO(st.avc_on = 0)
int setAVCCfg(uint8_t steeringGain, uint8_t throttleGain, uint8_t steeringPriority)
DO(st.avc_otf[0] = steeringGain, st.avc_otf[1] = throttleGain, st.avc_otf[2] = steeringPriority)

int setAVCValues(uint8_t m, uint8_t enabled, int8_t steeringGain, int8_t throttleGain, int8_t steeringPriority)
{
    CHECK(m < NDM);
    DO(M(m).avc_on = enabled, M(m).avc_sg = steeringGain, M(m).avc_tg = throttleGain, M(m).avc_sp = steeringPriority)
}

int getAVCValues(uint8_t m, uint8_t *enabled, int8_t *steeringGain, int8_t *throttleGain, int8_t *steeringPriority)
{
    CHECK(m < NDM);
    DO(*enabled = M(m).avc_on, *steeringGain = M(m).avc_sg, *throttleGain = M(m).avc_tg,
       *steeringPriority = M(m).avc_sp)
}

/* ---- Centre report, model dump (pushModelDump needs initializeModelDump first) ---- */

int setCenterReportAlarm(uint8_t id, uint8_t flags) DO(D(id).alarm = flags)
int initializeModelDump(void) DO(st.dump_open = 1)

int pushModelDump(void)
{
    pthread_mutex_lock(&mx);
    int open = st.dump_open;
    st.dump_open = 0;
    pthread_mutex_unlock(&mx);
    return open && !st.refuse_model ? SG3ERR_SUCCESS : SG3ERR_OPERATION_FAILED;
}
