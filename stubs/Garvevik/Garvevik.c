/*
 * Stand-in for the board SDK library libGarvevik.so (a device: the encoder/decoder board).
 *
 * The real library drives the board's capture, encoder, decoder, local player and video/audio
 * outputs. This stand-in plays the board for the C# wrapper in 008 (NativeMethods.cs, with the
 * struct layouts of GarvevikTypes.cs): it keeps every parameter that is set and returns it on the
 * matching Get, creates opaque encoder/decoder/player handles, advertises an input EDID and
 * reads a monitor EDID (valid 128-byte blocks), reports a display canvas, capture signal,
 * network link (of this machine's first network interface), statistics from the time a stream
 * has been running, and calls the registered state callback when a stream starts or stops.
 * The local player plays each track for the duration its MP4 header gives, on a thread of its
 * own, since the wrapper waits for the end of a track by polling the states it is called back with.
 * No video or audio is processed.
 *
 * Built by stubs/Garvevik/Garvevik.Native.targets with gcc.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdarg.h>
#include <time.h>
#include <pthread.h>
#include <dirent.h>
#include <unistd.h>
#include <fcntl.h>
#include <netdb.h>
#include <poll.h>
#include <errno.h>
#include <sys/socket.h>
#include <sys/statvfs.h>

#define EXPORT __attribute__((visibility("default")))

typedef int32_t BOOL;   /* UnmanagedType.Bool: a 4-byte integer */

/* ReturnCode */
enum {
	RC_OK = 0, RC_FAIL = 1, RC_FAIL_BAD_PARAMETER = 2, RC_FAIL_NOT_SUPPORTED = 3,
	RC_FAIL_MISSING_RESOURCE = 4, RC_FAIL_INVALID_OPERATION = 5, RC_FAIL_NOT_ENOUGH_MEMORY = 8,
	RC_FAIL_CONNECTION_IMPOSSIBLE = 9, RC_FAIL_ALREADY_DECODING = 12
};

/* State, as the wrapper's State enum numbers it. */
enum { ST_NULL = 0, ST_READY = 1, ST_PAUSED = 2, ST_PLAYING = 3 };
/* What each kind of stream goes through, named as the State enum's aliases name these numbers:
   encoder Opened -> Started -> Opened; decoder Closed -> Starting -> Decoding -> Stopping ->
   Closed; player Idle -> Buffering -> Playing, Paused, and at the end of a track
   Playing -> Buffering -> EndOfStream (the step the wrapper's player thread waits for). */
#define ENC_OPENED      ST_READY
#define ENC_STARTED     ST_PAUSED
#define DEC_STOPPED     ST_NULL
#define DEC_STARTING    ST_PAUSED
#define DEC_DECODING    ST_PLAYING
#define DEC_STOPPING    ST_READY
#define PL_IDLE         ST_NULL
#define PL_BUFFERING    ST_PAUSED
#define PL_PLAYING      ST_PLAYING
#define PL_PAUSED       ST_PAUSED
#define PL_END_OF_STREAM ST_READY

#define VIDEO_IN_PORT_COUNT   1
#define VIDEO_OUT_PORT_COUNT  2
#define AUDIO_IN_PORT_COUNT   2
#define AUDIO_OUT_PORT_COUNT  2
#define PORT_NIL              (-1)
#define MAX_STREAM_ADDRESS_SIZE 128
#define MAX_OVERLAY           19
#define MAX_NB_STREAMS        9
#define MIN_TARGET_BITRATE    100
#define MAX_TARGET_BITRATE    25000
#define EDID_BLOCK_SIZE       128
#define MAX_EDID_SIZE         (4 * EDID_BLOCK_SIZE)
#define OVERLAY_MEMORY_SIZE   (64u * 1024u * 1024u)
#define MAX_PLAYER_QUEUE      16

/* Track types (PlayerTrackType flags) */
enum { TRACK_NONE = 0, TRACK_VIDEO = 1, TRACK_AUDIO = 2, TRACK_STATIC_IMAGE = 4 };
/* ProcampPresence flags */
enum { PROCAMP_BRIGHTNESS = 1, PROCAMP_CONTRAST = 2, PROCAMP_SATURATION = 4, PROCAMP_HUE = 8 };
/* NetworkDuplex */
enum { DUPLEX_UNKNOWN = 0, DUPLEX_HALF = 1, DUPLEX_FULL = 2 };
/* StreamingProtocol */
enum { PROTOCOL_TCP = 3 };

/* ---- Structures, laid out as the C# structs marshal (sequential, natural alignment) ---- */

typedef struct { int32_t X, Y; } Pos;
typedef struct { uint32_t Width, Height; } Size;
typedef struct { Pos Position; Size Size; } Rect;
typedef struct { Size FrameSize; uint32_t FrameRate; BOOL Interlaced; } VideoMode;
typedef struct {
	VideoMode Mode;
	uint32_t PixelClock, HorizontalFrontPorch, HorizontalBackPorch, HorizontalSync;
	uint32_t VerticalFrontPorch, VerticalBackPorch, VerticalSync;
} VideoParameters;
typedef struct { int32_t Port; int32_t FrameRateDiv; uint32_t NoSignalDelay; } CaptureParam;
typedef struct { int32_t Presence; uint32_t Brightness, Contrast, Saturation; int32_t Hue; } Procamp;
typedef struct {
	int32_t Port; BOOL Enable; BOOL UsePreferredMode;
	VideoParameters VideoParam; Procamp Procamp;
	BOOL KeepAspectRatio; BOOL DoNotScaleUp; Size CanvasSize;
	int32_t Pivot; int32_t Flip;
} DisplayParam;
typedef struct { uint32_t Id; Size Size; void *Buffer; } Pixmap;
typedef struct { uint32_t PortIndex; Pixmap PixmapToUse; Pos SourcePos; Pos DestinationPos; uint32_t ZOrder; } Overlay;
typedef struct { uint32_t BufferCount; Size BufferSize; Size OverlaySize; } OverlayPort;
typedef struct { uint32_t IFrameInterval, PFrameInterval; } GroupOfPictures;
typedef struct {
	uint32_t QPMinI, QPMaxI, QPMinP, QPMaxP, QPMinB, QPMaxB;
	BOOL SkipFrame; BOOL AddFillingBits;
} RateControlParam;
typedef struct {
	BOOL UseCaptureSize; Size FrameSize; uint32_t TargetBitrate; int32_t EncodingPreset;
	GroupOfPictures Gop; RateControlParam RateControl;
	uint16_t RtspPort; char RtspPath[99]; uint8_t MulticastAddress[4]; uint32_t MulticastTtl;
	BOOL EnableRecording; char RecordPath[120]; char RecordBaseName[20]; uint32_t MaxRecordTimeInSeconds;
} EncodingParam;
typedef struct { BOOL Visible; Pos Position; uint32_t ZOrder; } DecodingWindowPos;
typedef struct {
	uint32_t StreamIndex, Latency, MaxLateness, RenderDelay;
	BOOL EnableViewport; Rect Viewport; int32_t StreamProtocol;
	BOOL UseDispWindow; Size DispWindowSize; DecodingWindowPos DispWindowPos; BOOL AudioOn;
} DecodingParam;
typedef struct { int32_t Port; int32_t Bitrate; int32_t SamplingRate; } AudioCaptureParam;
typedef struct { int32_t Port; BOOL Enable; uint32_t Volume; } AudioPlaybackParam;
typedef struct { Size FrameSize; uint32_t FrameRate; BOOL AudioOn; char Address[MAX_STREAM_ADDRESS_SIZE]; } StreamInfo;
typedef struct { BOOL LinkStatus; uint32_t Speed; int32_t Duplex; } NetworkStatus;
typedef struct {
	int32_t TrackType; const char *FilePath; uint32_t TrackId, StartTime, Playtime;
	int32_t TransEffect; BOOL EnableViewport; Rect Viewport;
} PlayerTrack;
typedef struct {
	int32_t CurrentState;
	uint64_t ElapsedTimeUsec, TotalBitCount, TotalFrameCount, BitCountInLastSecond,
	         FrameCountInLastSecond, RecordingFreeSpaceBytes;
} EncodingStatistics;
typedef struct {
	int32_t CurrentState;
	uint64_t ElapsedTimeUsec, TotalBitCount, TotalPacketCount, TotalFrameCount,
	         DroppedPacketCount, IncompleteFrameCount, LateFrameCount;
} DecodingStatistics;
typedef struct {
	int32_t CurrentState; uint32_t CurrentVideoTrackId, CurrentAudioTrackId;
	uint64_t ElapsedTimeUsec, VideoTimeUsec, AudioTimeUsec;
} PlayerStatistics;

typedef void (*StateChangeCB)(uint32_t streamIndex, int32_t oldState, int32_t newState,
                              int32_t returnCode, const char *streamAddress, void **data);
typedef void (*TrackEosCB)(uint32_t trackId, void **data);

_Static_assert(sizeof(DisplayParam) == 100, "DisplayParam layout");
_Static_assert(sizeof(EncodingParam) == 320, "EncodingParam layout");
_Static_assert(sizeof(DecodingParam) == 72, "DecodingParam layout");
_Static_assert(sizeof(Overlay) == 56, "Overlay layout");
_Static_assert(sizeof(PlayerTrack) == 56, "PlayerTrack layout");
_Static_assert(sizeof(StreamInfo) == 144, "StreamInfo layout");
_Static_assert(sizeof(EncodingStatistics) == 56, "EncodingStatistics layout");
_Static_assert(sizeof(DecodingStatistics) == 64, "DecodingStatistics layout");
_Static_assert(sizeof(PlayerStatistics) == 40, "PlayerStatistics layout");

/* ---- The board: what is set on it, shared by every handle of the process ---- */

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static int g_boardReady;
static CaptureParam g_capture;
static EncodingParam g_encoding;
static DisplayParam g_display[VIDEO_OUT_PORT_COUNT];
static AudioCaptureParam g_audioCapture;
static AudioPlaybackParam g_audioPlayback[AUDIO_OUT_PORT_COUNT];
static uint8_t g_inputEdid[MAX_EDID_SIZE];
static uint32_t g_inputEdidSize;
static uint8_t g_monitorEdid[EDID_BLOCK_SIZE];
static BOOL g_passThrough;
static OverlayPort g_overlayPorts[VIDEO_OUT_PORT_COUNT][MAX_OVERLAY];
static uint32_t g_overlayPortCount[VIDEO_OUT_PORT_COUNT];
static Overlay g_overlays[VIDEO_OUT_PORT_COUNT][MAX_OVERLAY];
static uint32_t g_overlayCount[VIDEO_OUT_PORT_COUNT];
static uint32_t g_debugLevel;
static FILE *g_debugFile;

/* ---- Handles ---- */

enum { KIND_ENCODER = 1, KIND_DECODER, KIND_PLAYER };

struct Handle;
typedef struct { struct Handle *owner; } BaseHandle;

typedef struct {
	int state;
	DecodingParam param;
	char address[MAX_STREAM_ADDRESS_SIZE];
	uint64_t startUsec;
} DecodeStream;

typedef struct {
	uint32_t trackId;
	int32_t trackType;
	char *path;
	uint64_t durationUsec;
} QueuedTrack;

typedef struct Handle {
	int kind;
	BaseHandle base;
	StateChangeCB stateCallback;
	void *stateCallbackData;
	struct Handle *next;
	/* encoder */
	int encoderServerId;
	int encoderState;
	uint64_t encoderStartUsec;
	/* decoder */
	DecodeStream streams[MAX_NB_STREAMS];
	/* player */
	TrackEosCB trackEosCallback;
	void *trackEosCallbackData;
	pthread_t playerThread;
	pthread_cond_t playerWake;
	int playerQuit;
	int playerState;
	QueuedTrack queue[MAX_PLAYER_QUEUE];
	int queueCount;
	int hasCurrent;
	int skipCurrent;
	QueuedTrack current;
	uint64_t trackStartUsec;     /* when the current track (re)started playing */
	uint64_t trackPlayedUsec;    /* played before the last pause */
} Handle;

static Handle *g_handles;

/* A state change to report once the lock is released. */
typedef struct { uint32_t stream; int oldState, newState, rc; char address[MAX_STREAM_ADDRESS_SIZE]; } Event;

static uint64_t NowUsec(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (uint64_t)ts.tv_sec * 1000000u + (uint64_t)ts.tv_nsec / 1000u;
}

static void Trace(const char *format, ...)
{
	va_list args;
	if (g_debugLevel == 0)
		return;
	va_start(args, format);
	fprintf(g_debugFile ? g_debugFile : stderr, "libGarvevik: ");
	vfprintf(g_debugFile ? g_debugFile : stderr, format, args);
	fprintf(g_debugFile ? g_debugFile : stderr, "\n");
	fflush(g_debugFile ? g_debugFile : stderr);
	va_end(args);
}

static void Report(Handle *handle, const Event *events, int count)
{
	int i;
	for (i = 0; i < count; i++) {
		Trace("state of stream %u: %d -> %d (%d)", events[i].stream, events[i].oldState, events[i].newState, events[i].rc);
		if (handle->stateCallback != NULL)
			handle->stateCallback(events[i].stream, events[i].oldState, events[i].newState, events[i].rc,
			                      events[i].address, &handle->stateCallbackData);
	}
}

static void AddEvent(Event *events, int *count, uint32_t stream, int oldState, int newState, const char *address)
{
	Event *e = &events[(*count)++];
	e->stream = stream;
	e->oldState = oldState;
	e->newState = newState;
	e->rc = RC_OK;
	snprintf(e->address, sizeof(e->address), "%s", address != NULL ? address : "");
}

/* Releases g_lock, then reports the events gathered under it; returns rc. */
static int UnlockReport(Handle *h, const Event *events, int count, int rc)
{
	pthread_mutex_unlock(&g_lock);
	if (count > 0)
		Report(h, events, count);
	return rc;
}

/* ---- EDID ---- */

typedef struct {
	uint32_t width, height, pixelClockKHz;
	uint32_t hFrontPorch, hSync, hBackPorch, vFrontPorch, vSync, vBackPorch;
} Timing;

/* CEA-861 1920x1080 at 60 Hz */
static const Timing k1080p60 = { 1920, 1080, 148500, 88, 44, 148, 4, 5, 36 };

static void Descriptor(uint8_t *d, uint8_t tag, const char *text)
{
	size_t n = strlen(text), i;
	memset(d, 0, 18);
	d[3] = tag;
	for (i = 0; i < 13; i++)
		d[5 + i] = i < n ? (uint8_t)text[i] : (i == n ? 0x0A : 0x20);
}

/* Builds a 128-byte EDID 1.3 block with the timing as preferred mode, and its checksum. */
static void MakeEdid(uint8_t *edid, const Timing *t, uint16_t productCode, const char *name)
{
	uint32_t hBlank = t->hFrontPorch + t->hSync + t->hBackPorch;
	uint32_t vBlank = t->vFrontPorch + t->vSync + t->vBackPorch;
	uint32_t clock = t->pixelClockKHz / 10, hMm = 521, vMm = 293, i, sum = 0;
	uint16_t maker = (uint16_t)((('Z' - '@') << 10) | (('Z' - '@') << 5) | ('Z' - '@'));
	static const uint8_t header[8] = { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
	static const uint8_t chroma[10] = { 0xEE, 0x91, 0xA3, 0x54, 0x4C, 0x99, 0x26, 0x0F, 0x50, 0x54 };
	uint8_t *dtd = edid + 54;

	memset(edid, 0, EDID_BLOCK_SIZE);
	memcpy(edid, header, 8);
	edid[8] = (uint8_t)(maker >> 8);
	edid[9] = (uint8_t)maker;
	edid[10] = (uint8_t)productCode;
	edid[11] = (uint8_t)(productCode >> 8);
	edid[12] = 1;                       /* serial number */
	edid[16] = 1;                       /* week */
	edid[17] = 2015 - 1990;             /* year */
	edid[18] = 1;                       /* EDID 1.3 */
	edid[19] = 3;
	edid[20] = 0x80;                    /* digital input */
	edid[21] = (uint8_t)((hMm + 5) / 10);
	edid[22] = (uint8_t)((vMm + 5) / 10);
	edid[23] = 120;                     /* gamma 2.2 */
	edid[24] = 0x0A;                    /* RGB, preferred timing is the first descriptor */
	memcpy(edid + 25, chroma, 10);
	edid[35] = 0x21;                    /* 640x480 and 800x600 at 60 Hz */
	edid[36] = 0x08;                    /* 1024x768 at 60 Hz */
	for (i = 0; i < 8; i++) {           /* standard timings: 1280x720 and 1920x1080 at 60 Hz */
		edid[38 + 2 * i] = 0x01;
		edid[39 + 2 * i] = 0x01;
	}
	edid[38] = 1280 / 8 - 31; edid[39] = 0xC0;
	edid[40] = 1920 / 8 - 31; edid[41] = 0xC0;

	dtd[0] = (uint8_t)clock;
	dtd[1] = (uint8_t)(clock >> 8);
	dtd[2] = (uint8_t)t->width;
	dtd[3] = (uint8_t)hBlank;
	dtd[4] = (uint8_t)(((t->width >> 8) << 4) | (hBlank >> 8));
	dtd[5] = (uint8_t)t->height;
	dtd[6] = (uint8_t)vBlank;
	dtd[7] = (uint8_t)(((t->height >> 8) << 4) | (vBlank >> 8));
	dtd[8] = (uint8_t)t->hFrontPorch;
	dtd[9] = (uint8_t)t->hSync;
	dtd[10] = (uint8_t)(((t->vFrontPorch & 0xF) << 4) | (t->vSync & 0xF));
	dtd[11] = (uint8_t)(((t->hFrontPorch >> 8) << 6) | ((t->hSync >> 8) << 4) | ((t->vFrontPorch >> 4) << 2) | (t->vSync >> 4));
	dtd[12] = (uint8_t)hMm;
	dtd[13] = (uint8_t)vMm;
	dtd[14] = (uint8_t)(((hMm >> 8) << 4) | (vMm >> 8));
	dtd[17] = 0x1E;                     /* digital separate sync, both polarities positive */

	Descriptor(edid + 72, 0xFD, "");    /* range limits: 50-75 Hz, 30-83 kHz, 170 MHz */
	edid[77] = 50; edid[78] = 75; edid[79] = 30; edid[80] = 83; edid[81] = 17;
	edid[82] = 0x00; edid[83] = 0x0A;
	memset(edid + 84, 0x20, 6);
	Descriptor(edid + 90, 0xFC, name);
	Descriptor(edid + 108, 0x10, "");   /* dummy descriptor */
	memset(edid + 113, 0, 13);

	for (i = 0; i < EDID_BLOCK_SIZE - 1; i++)
		sum += edid[i];
	edid[EDID_BLOCK_SIZE - 1] = (uint8_t)(256 - sum % 256);
}

/* The mode a source sends for an EDID: its preferred timing (frame rate in millihertz). */
static int PreferredMode(const uint8_t *edid, uint32_t size, VideoMode *mode)
{
	static const uint8_t header[8] = { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
	const uint8_t *d = edid + 54;
	uint64_t clockHz, hTotal, vTotal;
	if (size < EDID_BLOCK_SIZE || memcmp(edid, header, 8) != 0 || (d[0] | d[1]) == 0)
		return 0;
	clockHz = (uint64_t)(d[0] | (d[1] << 8)) * 10000u;
	mode->FrameSize.Width = d[2] | ((d[4] >> 4) << 8);
	mode->FrameSize.Height = d[5] | ((d[7] >> 4) << 8);
	hTotal = mode->FrameSize.Width + (d[3] | ((d[4] & 0xF) << 8));
	vTotal = mode->FrameSize.Height + (d[6] | ((d[7] & 0xF) << 8));
	mode->Interlaced = (d[17] & 0x80) != 0;
	mode->FrameRate = (hTotal && vTotal) ? (uint32_t)(clockHz * 1000u / (hTotal * vTotal)) : 0;
	return 1;
}

/* ---- Board defaults ---- */

static void DisplayDefaults(DisplayParam *d, int port)
{
	memset(d, 0, sizeof(*d));
	d->Port = port;
	d->Enable = 1;
	d->UsePreferredMode = 1;
	d->VideoParam.Mode.FrameSize.Width = k1080p60.width;
	d->VideoParam.Mode.FrameSize.Height = k1080p60.height;
	d->VideoParam.Mode.FrameRate = 60;
	d->VideoParam.PixelClock = k1080p60.pixelClockKHz;
	d->VideoParam.HorizontalFrontPorch = k1080p60.hFrontPorch;
	d->VideoParam.HorizontalBackPorch = k1080p60.hBackPorch;
	d->VideoParam.HorizontalSync = k1080p60.hSync;
	d->VideoParam.VerticalFrontPorch = k1080p60.vFrontPorch;
	d->VideoParam.VerticalBackPorch = k1080p60.vBackPorch;
	d->VideoParam.VerticalSync = k1080p60.vSync;
	d->Procamp.Presence = PROCAMP_BRIGHTNESS | PROCAMP_CONTRAST | PROCAMP_SATURATION | PROCAMP_HUE;
	d->Procamp.Brightness = 50;
	d->Procamp.Contrast = 50;
	d->Procamp.Saturation = 50;
	d->KeepAspectRatio = 1;
	d->CanvasSize.Width = k1080p60.width;
	d->CanvasSize.Height = k1080p60.height;
}

/* Called with g_lock held. */
static void BoardInit(void)
{
	int i;
	if (g_boardReady)
		return;
	g_boardReady = 1;

	g_capture.Port = 0;
	g_capture.FrameRateDiv = 1;
	g_capture.NoSignalDelay = UINT32_MAX;      /* keep capturing on signal loss */

	g_encoding.UseCaptureSize = 1;
	g_encoding.FrameSize.Width = k1080p60.width;
	g_encoding.FrameSize.Height = k1080p60.height;
	g_encoding.TargetBitrate = 8000;
	g_encoding.EncodingPreset = 1;
	g_encoding.Gop.IFrameInterval = 60;
	g_encoding.Gop.PFrameInterval = 1;
	g_encoding.RateControl.QPMinI = 10; g_encoding.RateControl.QPMaxI = 51;
	g_encoding.RateControl.QPMinP = 10; g_encoding.RateControl.QPMaxP = 51;
	g_encoding.RateControl.QPMinB = 10; g_encoding.RateControl.QPMaxB = 51;
	g_encoding.RtspPort = 554;
	strcpy(g_encoding.RtspPath, "stream");
	/* 239.1.1.1 as a host-order integer in little-endian bytes, as the wrapper reads it */
	g_encoding.MulticastAddress[0] = 1; g_encoding.MulticastAddress[1] = 1;
	g_encoding.MulticastAddress[2] = 1; g_encoding.MulticastAddress[3] = 239;
	g_encoding.MulticastTtl = 1;
	strcpy(g_encoding.RecordPath, "/media/net");
	strcpy(g_encoding.RecordBaseName, "Recording");
	g_encoding.MaxRecordTimeInSeconds = 3600;

	for (i = 0; i < VIDEO_OUT_PORT_COUNT; i++)
		DisplayDefaults(&g_display[i], i);

	g_audioCapture.Port = 0;
	g_audioCapture.Bitrate = 192000;
	g_audioCapture.SamplingRate = 48000;
	for (i = 0; i < AUDIO_OUT_PORT_COUNT; i++) {
		g_audioPlayback[i].Port = i;
		g_audioPlayback[i].Enable = 1;
		g_audioPlayback[i].Volume = 100;
	}

	MakeEdid(g_inputEdid, &k1080p60, 0x0001, "HDMI Input");
	g_inputEdidSize = EDID_BLOCK_SIZE;
	MakeEdid(g_monitorEdid, &k1080p60, 0x0002, "HDMI Monitor");
}

/* ---- Handle look-up (all called with g_lock held) ---- */

static Handle *FindHandle(void *p, int kind)
{
	Handle *h;
	for (h = g_handles; h != NULL; h = h->next)
		if ((void *)h == p && h->kind == kind)
			return h;
	return NULL;
}

static Handle *FindBase(void *p)
{
	Handle *h;
	for (h = g_handles; h != NULL; h = h->next)
		if ((void *)&h->base == p)
			return h;
	return NULL;
}

static Handle *NewHandle(int kind, StateChangeCB callback, void *callbackData)
{
	Handle *h = calloc(1, sizeof(Handle));
	if (h == NULL)
		return NULL;
	h->kind = kind;
	h->base.owner = h;
	h->stateCallback = callback;
	h->stateCallbackData = callbackData;
	BoardInit();
	h->next = g_handles;
	g_handles = h;
	return h;
}

static void RemoveHandle(Handle *h)
{
	Handle **p;
	for (p = &g_handles; *p != NULL; p = &(*p)->next)
		if (*p == h) {
			*p = h->next;
			break;
		}
}

static void *BaseOf(void *handle, int kind)
{
	Handle *h;
	pthread_mutex_lock(&g_lock);
	h = FindHandle(handle, kind);
	pthread_mutex_unlock(&g_lock);
	return h != NULL ? (void *)&h->base : NULL;
}

/* ---- Shared (base handle) functions ---- */

EXPORT void *FenrirelEnc_GetBaseHandle(void *hEncodeServer) { return BaseOf(hEncodeServer, KIND_ENCODER); }
EXPORT void *FenrirelDec_GetBaseHandle(void *hDecodeClient) { return BaseOf(hDecodeClient, KIND_DECODER); }
EXPORT void *FenrirelPlayer_GetBaseHandle(void *hLocalPlayer) { return BaseOf(hLocalPlayer, KIND_PLAYER); }

EXPORT void Fenrirel_ConfigDebugOutput(uint32_t libLevel, BOOL logToFile, uint32_t vpssLevel, uint32_t vicpLevel, uint32_t dspLevel)
{
	char path[96];
	time_t now = time(NULL);
	struct tm tm;

	pthread_mutex_lock(&g_lock);
	g_debugLevel = libLevel;
	if (g_debugFile != NULL) {
		fclose(g_debugFile);
		g_debugFile = NULL;
	}
	if (libLevel > 0 && logToFile) {
		localtime_r(&now, &tm);
		strftime(path, sizeof(path), "/tmp/GarvevikLibDebug%Y_%m_%d_%H_%M_%S.txt", &tm);
		g_debugFile = fopen(path, "a");
	}
	Trace("debug output: library %u, VPSS %u, VICP %u, DSP %u", libLevel, vpssLevel, vicpLevel, dspLevel);
	pthread_mutex_unlock(&g_lock);
}

/* Copies an EDID out: a zero-size buffer asks for the size only, a too small one fails with
   the size needed. */
static int CopyEdid(const uint8_t *edid, uint32_t size, uint32_t bufferSize, uint8_t *buffer, uint32_t *outSize)
{
	if (outSize == NULL || (bufferSize > 0 && buffer == NULL))
		return RC_FAIL_BAD_PARAMETER;
	*outSize = size;
	if (bufferSize == 0)
		return RC_OK;
	if (bufferSize < size)
		return RC_FAIL_NOT_ENOUGH_MEMORY;
	memcpy(buffer, edid, size);
	return RC_OK;
}

EXPORT int32_t Fenrirel_GetMonitorEdid(void *baseHandle, int32_t port, uint32_t bufferSize, uint8_t *edidBuffer, uint32_t *outBufferSize)
{
	int rc = RC_FAIL;
	pthread_mutex_lock(&g_lock);
	if (FindBase(baseHandle) != NULL)
		rc = (port < 0 || port >= VIDEO_OUT_PORT_COUNT) ? RC_FAIL_BAD_PARAMETER
		     : CopyEdid(g_monitorEdid, EDID_BLOCK_SIZE, bufferSize, edidBuffer, outBufferSize);
	pthread_mutex_unlock(&g_lock);
	return rc;
}

/* Checks which parameters the kind of a base handle takes; called with g_lock held. */
static int CheckVideoParam(Handle *h, const void *captureParam, const void *encodingParam,
                           const DecodingParam *decodingParam, const void *displayParam, const void *mcEncodingParam)
{
	if (h == NULL)
		return RC_FAIL;
	if (!captureParam && !encodingParam && !decodingParam && !displayParam && !mcEncodingParam)
		return RC_FAIL_BAD_PARAMETER;
	if ((captureParam || encodingParam || mcEncodingParam) && h->kind != KIND_ENCODER)
		return RC_FAIL_INVALID_OPERATION;
	if (decodingParam && h->kind != KIND_DECODER)
		return RC_FAIL_INVALID_OPERATION;
	if (mcEncodingParam)
		return RC_FAIL_NOT_SUPPORTED;       /* dual-channel parameters: this board has one channel */
	if (decodingParam && decodingParam->StreamIndex >= MAX_NB_STREAMS)
		return RC_FAIL_BAD_PARAMETER;
	return RC_OK;
}

static int CheckAudioParam(Handle *h, const void *captureParam, const void *playbackParams)
{
	if (h == NULL)
		return RC_FAIL;
	if (!captureParam && !playbackParams)
		return RC_FAIL_BAD_PARAMETER;
	if (captureParam && h->kind != KIND_ENCODER)
		return RC_FAIL_INVALID_OPERATION;
	return RC_OK;
}

/* A port list holds an entry a port; entries whose port is Nil are skipped. */
#define PORT_LIST_VALID(list, count, rc) \
	do { int i_; for (i_ = 0; i_ < (count); i_++) \
		if ((list)[i_].Port != PORT_NIL && ((list)[i_].Port < 0 || (list)[i_].Port >= (count))) \
			(rc) = RC_FAIL_BAD_PARAMETER; } while (0)
#define PORT_LIST_STORE(board, list, count) \
	do { int i_; for (i_ = 0; i_ < (count); i_++) \
		if ((list)[i_].Port != PORT_NIL) \
			(board)[(list)[i_].Port] = (list)[i_]; } while (0)

EXPORT int32_t Fenrirel_GetVideoParam(void *baseHandle, CaptureParam *captureParam, EncodingParam *encodingParam,
                                      DecodingParam *decodingParam, DisplayParam *displayParam, void *mcEncodingParam)
{
	int rc = RC_OK, i;
	Handle *h;
	pthread_mutex_lock(&g_lock);
	h = FindBase(baseHandle);
	rc = CheckVideoParam(h, captureParam, encodingParam, decodingParam, displayParam, mcEncodingParam);
	if (rc == RC_OK) {
		if (captureParam)
			*captureParam = g_capture;
		if (encodingParam)
			*encodingParam = g_encoding;
		if (decodingParam)
			*decodingParam = h->streams[decodingParam->StreamIndex].param;
		if (displayParam)
			for (i = 0; i < VIDEO_OUT_PORT_COUNT; i++)
				displayParam[i] = g_display[i];
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t Fenrirel_SetVideoParam(void *baseHandle, CaptureParam *captureParam, EncodingParam *encodingParam,
                                      DecodingParam *decodingParam, DisplayParam *displayParam, void *mcEncodingParam)
{
	int rc;
	Handle *h;
	pthread_mutex_lock(&g_lock);
	h = FindBase(baseHandle);
	rc = CheckVideoParam(h, captureParam, encodingParam, decodingParam, displayParam, mcEncodingParam);
	if (rc == RC_OK && captureParam && (captureParam->Port < 0 || captureParam->Port >= VIDEO_IN_PORT_COUNT))
		rc = RC_FAIL_BAD_PARAMETER;
	if (rc == RC_OK && encodingParam && (encodingParam->TargetBitrate < MIN_TARGET_BITRATE || encodingParam->TargetBitrate > MAX_TARGET_BITRATE))
		rc = RC_FAIL_BAD_PARAMETER;
	/* Display entries whose port is Nil are skipped. */
	if (rc == RC_OK && displayParam)
		PORT_LIST_VALID(displayParam, VIDEO_OUT_PORT_COUNT, rc);
	if (rc == RC_OK) {
		if (captureParam)
			g_capture = *captureParam;
		if (encodingParam)
			g_encoding = *encodingParam;
		if (decodingParam)
			h->streams[decodingParam->StreamIndex].param = *decodingParam;
		if (displayParam)
			PORT_LIST_STORE(g_display, displayParam, VIDEO_OUT_PORT_COUNT);
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t Fenrirel_GetAudioParam(void *baseHandle, AudioCaptureParam *captureParam, AudioPlaybackParam *playbackParams)
{
	int rc, i;
	pthread_mutex_lock(&g_lock);
	rc = CheckAudioParam(FindBase(baseHandle), captureParam, playbackParams);
	if (rc == RC_OK) {
		if (captureParam)
			*captureParam = g_audioCapture;
		if (playbackParams)
			for (i = 0; i < AUDIO_OUT_PORT_COUNT; i++)
				playbackParams[i] = g_audioPlayback[i];
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t Fenrirel_SetAudioParam(void *baseHandle, AudioCaptureParam *captureParam, AudioPlaybackParam *playbackParams)
{
	int rc;
	pthread_mutex_lock(&g_lock);
	rc = CheckAudioParam(FindBase(baseHandle), captureParam, playbackParams);
	if (rc == RC_OK && captureParam && (captureParam->Port < PORT_NIL || captureParam->Port >= AUDIO_IN_PORT_COUNT))
		rc = RC_FAIL_BAD_PARAMETER;
	if (rc == RC_OK && playbackParams)
		PORT_LIST_VALID(playbackParams, AUDIO_OUT_PORT_COUNT, rc);
	if (rc == RC_OK) {
		if (captureParam)
			g_audioCapture = *captureParam;
		if (playbackParams)
			PORT_LIST_STORE(g_audioPlayback, playbackParams, AUDIO_OUT_PORT_COUNT);
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}

/* Overlay buffer memory (4 bytes a pixel) that overlay ports take. */
static uint64_t OverlayPortBytes(const OverlayPort *o)
{
	return (uint64_t)o->BufferCount * o->BufferSize.Width * o->BufferSize.Height * 4u;
}

/* What the overlay ports of every output but one take. */
static uint64_t OverlayMemoryUsed(int exceptPort)
{
	uint64_t used = 0;
	uint32_t i;
	int p;
	for (p = 0; p < VIDEO_OUT_PORT_COUNT; p++)
		for (i = 0; p != exceptPort && i < g_overlayPortCount[p]; i++)
			used += OverlayPortBytes(&g_overlayPorts[p][i]);
	return used;
}

/* Checks the base handle and the output port; returns RC_OK with g_lock held, else unlocked. */
static int LockOutput(void *baseHandle, int32_t port, int portCount)
{
	pthread_mutex_lock(&g_lock);
	if (FindBase(baseHandle) == NULL) {
		pthread_mutex_unlock(&g_lock);
		return RC_FAIL;
	}
	if (port < 0 || port >= portCount) {
		pthread_mutex_unlock(&g_lock);
		return RC_FAIL_BAD_PARAMETER;
	}
	return RC_OK;
}

EXPORT int32_t Fenrirel_GetProcAmp(void *baseHandle, int32_t port, Procamp *procamp)
{
	int rc = LockOutput(baseHandle, port, VIDEO_OUT_PORT_COUNT);
	if (rc != RC_OK)
		return rc;
	if (procamp == NULL)
		rc = RC_FAIL_BAD_PARAMETER;
	else
		*procamp = g_display[port].Procamp;
	pthread_mutex_unlock(&g_lock);
	return rc;
}

/* Only the values whose presence flag is set are changed. */
EXPORT int32_t Fenrirel_SetProcAmp(void *baseHandle, int32_t port, Procamp *procamp)
{
	Procamp *p;
	int rc = LockOutput(baseHandle, port, VIDEO_OUT_PORT_COUNT);
	if (rc != RC_OK)
		return rc;
	p = &g_display[port].Procamp;
	if (procamp == NULL)
		rc = RC_FAIL_BAD_PARAMETER;
	else {
		if (procamp->Presence & PROCAMP_BRIGHTNESS)
			p->Brightness = procamp->Brightness;
		if (procamp->Presence & PROCAMP_CONTRAST)
			p->Contrast = procamp->Contrast;
		if (procamp->Presence & PROCAMP_SATURATION)
			p->Saturation = procamp->Saturation;
		if (procamp->Presence & PROCAMP_HUE)
			p->Hue = procamp->Hue;
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t Fenrirel_GetAudioVolume(void *baseHandle, int32_t port, uint32_t *volume)
{
	int rc = LockOutput(baseHandle, port, AUDIO_OUT_PORT_COUNT);
	if (rc != RC_OK)
		return rc;
	if (volume == NULL)
		rc = RC_FAIL_BAD_PARAMETER;
	else
		*volume = g_audioPlayback[port].Volume;
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t Fenrirel_SetAudioVolume(void *baseHandle, int32_t port, uint32_t volume)
{
	int rc = LockOutput(baseHandle, port, AUDIO_OUT_PORT_COUNT);
	if (rc != RC_OK)
		return rc;
	g_audioPlayback[port].Volume = volume;
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t Fenrirel_EnableVideoOut(void *baseHandle, int32_t port, BOOL enable)
{
	int rc = LockOutput(baseHandle, port, VIDEO_OUT_PORT_COUNT);
	if (rc != RC_OK)
		return rc;
	g_display[port].Enable = enable != 0;
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t Fenrirel_GetOverlayPortList(void *baseHandle, int32_t port, uint32_t nbOverlayPort, OverlayPort *overlayPort)
{
	uint32_t i;
	int rc = LockOutput(baseHandle, port, VIDEO_OUT_PORT_COUNT);
	if (rc != RC_OK)
		return rc;
	if (nbOverlayPort > 0 && overlayPort == NULL)
		rc = RC_FAIL_BAD_PARAMETER;
	else
		for (i = 0; i < nbOverlayPort && i < g_overlayPortCount[port]; i++)
			overlayPort[i] = g_overlayPorts[port][i];
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t Fenrirel_SetOverlayPortList(void *baseHandle, int32_t port, uint32_t nbOverlayPort, OverlayPort *overlayPortList)
{
	uint64_t need = 0, used;
	uint32_t i;
	int rc = LockOutput(baseHandle, port, VIDEO_OUT_PORT_COUNT);
	if (rc != RC_OK)
		return rc;
	for (i = 0; overlayPortList != NULL && i < nbOverlayPort; i++)
		need += OverlayPortBytes(&overlayPortList[i]);
	used = OverlayMemoryUsed(port);
	if (nbOverlayPort > MAX_OVERLAY || (nbOverlayPort > 0 && overlayPortList == NULL))
		rc = RC_FAIL_BAD_PARAMETER;
	else if (used + need > OVERLAY_MEMORY_SIZE)
		rc = RC_FAIL_NOT_ENOUGH_MEMORY;
	else {
		if (nbOverlayPort > 0)
			memcpy(g_overlayPorts[port], overlayPortList, nbOverlayPort * sizeof(OverlayPort));
		g_overlayPortCount[port] = nbOverlayPort;
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t Fenrirel_GetOverlayLayout(void *baseHandle, int32_t port, uint32_t *nbOverlay, Overlay *overlay)
{
	int rc = LockOutput(baseHandle, port, VIDEO_OUT_PORT_COUNT);
	if (rc != RC_OK)
		return rc;
	if (nbOverlay == NULL || (g_overlayCount[port] > 0 && overlay == NULL))
		rc = RC_FAIL_BAD_PARAMETER;
	else {
		*nbOverlay = g_overlayCount[port];
		if (g_overlayCount[port] > 0)
			memcpy(overlay, g_overlays[port], g_overlayCount[port] * sizeof(Overlay));
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t Fenrirel_SetOverlayLayout(void *baseHandle, int32_t port, uint32_t nbOverlay, Overlay *overlay)
{
	uint32_t i;
	int rc = LockOutput(baseHandle, port, VIDEO_OUT_PORT_COUNT);
	if (rc != RC_OK)
		return rc;
	if (nbOverlay > MAX_OVERLAY || (nbOverlay > 0 && overlay == NULL))
		rc = RC_FAIL_BAD_PARAMETER;
	for (i = 0; rc == RC_OK && i < nbOverlay; i++)
		if (overlay[i].PortIndex >= g_overlayPortCount[port])
			rc = RC_FAIL_BAD_PARAMETER;      /* an overlay needs one of the port's overlay ports */
	if (rc == RC_OK) {
		if (nbOverlay > 0)
			memcpy(g_overlays[port], overlay, nbOverlay * sizeof(Overlay));
		g_overlayCount[port] = nbOverlay;
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t Fenrirel_GetBufferMemSizeAvail(void *baseHandle, uint32_t *bufferMemSizeAvail)
{
	int rc = RC_OK;
	pthread_mutex_lock(&g_lock);
	if (FindBase(baseHandle) == NULL)
		rc = RC_FAIL;
	else if (bufferMemSizeAvail == NULL)
		rc = RC_FAIL_BAD_PARAMETER;
	else
		*bufferMemSizeAvail = (uint32_t)(OVERLAY_MEMORY_SIZE - OverlayMemoryUsed(PORT_NIL));
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t Fenrirel_GetCurrentVideoOutParameters(void *baseHandle, int32_t port, VideoParameters *videoParam, BOOL *enabled)
{
	int rc = LockOutput(baseHandle, port, VIDEO_OUT_PORT_COUNT);
	if (rc != RC_OK)
		return rc;
	if (videoParam == NULL || enabled == NULL)
		rc = RC_FAIL_BAD_PARAMETER;
	else {
		*videoParam = g_display[port].VideoParam;
		*enabled = g_display[port].Enable != 0;
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}

/* Network link of this machine's first network interface (other than loopback) whose link is up. */
static void ReadLink(NetworkStatus *status)
{
	DIR *dir = opendir("/sys/class/net");
	struct dirent *entry;
	char path[300], text[32] = "";
	FILE *f;

	memset(status, 0, sizeof(*status));
	status->Duplex = DUPLEX_UNKNOWN;
	if (dir == NULL)
		return;
	while ((entry = readdir(dir)) != NULL) {
		if (entry->d_name[0] == '.' || strcmp(entry->d_name, "lo") == 0)
			continue;
		snprintf(path, sizeof(path), "/sys/class/net/%s/operstate", entry->d_name);
		if ((f = fopen(path, "r")) != NULL) {
			status->LinkStatus = fgets(text, sizeof(text), f) != NULL && strncmp(text, "up", 2) == 0;
			fclose(f);
		}
		if (!status->LinkStatus)
			continue;
		snprintf(path, sizeof(path), "/sys/class/net/%s/speed", entry->d_name);
		if ((f = fopen(path, "r")) != NULL) {
			if (fgets(text, sizeof(text), f) != NULL && atoi(text) > 0)
				status->Speed = (uint32_t)atoi(text);
			fclose(f);
		}
		snprintf(path, sizeof(path), "/sys/class/net/%s/duplex", entry->d_name);
		if ((f = fopen(path, "r")) != NULL) {
			if (fgets(text, sizeof(text), f) != NULL)
				status->Duplex = strncmp(text, "full", 4) == 0 ? DUPLEX_FULL : strncmp(text, "half", 4) == 0 ? DUPLEX_HALF : DUPLEX_UNKNOWN;
			fclose(f);
		}
		break;
	}
	closedir(dir);
}

/* The board has one network port. */
EXPORT int32_t Fenrirel_GetNetworkStatus(void *baseHandle, NetworkStatus *networkStatus)
{
	int rc = RC_OK;
	pthread_mutex_lock(&g_lock);
	if (FindBase(baseHandle) == NULL)
		rc = RC_FAIL;
	else if (networkStatus == NULL)
		rc = RC_FAIL_BAD_PARAMETER;
	pthread_mutex_unlock(&g_lock);
	if (rc == RC_OK)
		ReadLink(&networkStatus[0]);
	return rc;
}

/* Tells whether the host of an rtsp://host[:port]/... address answers on its RTSP port. */
EXPORT int32_t Fenrirel_MonitorRtspAddress(const char *address, DecodingParam *decodingParam, BOOL *responding)
{
	char host[256] = "", port[8] = "554";
	const char *p, *end;
	struct addrinfo hints, *ai = NULL, *a;
	int fd, ok = 0;

	if (address == NULL || decodingParam == NULL || responding == NULL)
		return RC_FAIL_BAD_PARAMETER;
	*responding = 0;
	if (strncasecmp(address, "rtsp://", 7) != 0)
		return RC_FAIL_BAD_PARAMETER;
	p = address + 7;
	if ((end = strchr(p, '@')) != NULL && end < p + strcspn(p, "/"))
		p = end + 1;                         /* user:password@ */
	end = p + strcspn(p, ":/");
	if (end == p || (size_t)(end - p) >= sizeof(host))
		return RC_FAIL_BAD_PARAMETER;
	memcpy(host, p, (size_t)(end - p));
	if (*end == ':')
		snprintf(port, sizeof(port), "%.*s", (int)strcspn(end + 1, "/"), end + 1);

	memset(&hints, 0, sizeof(hints));
	hints.ai_socktype = SOCK_STREAM;
	if (getaddrinfo(host, port, &hints, &ai) != 0)
		return RC_FAIL_CONNECTION_IMPOSSIBLE;
	for (a = ai; a != NULL && !ok; a = a->ai_next) {
		struct pollfd pfd;
		int err = 0;
		socklen_t len = sizeof(err);
		if ((fd = socket(a->ai_family, a->ai_socktype | SOCK_NONBLOCK, a->ai_protocol)) < 0)
			continue;
		if (connect(fd, a->ai_addr, a->ai_addrlen) == 0)
			ok = 1;
		else if (errno == EINPROGRESS) {
			pfd.fd = fd;
			pfd.events = POLLOUT;
			if (poll(&pfd, 1, 1000) == 1 && getsockopt(fd, SOL_SOCKET, SO_ERROR, &err, &len) == 0 && err == 0)
				ok = 1;
		}
		close(fd);
	}
	freeaddrinfo(ai);
	*responding = ok;
	if (ok)
		decodingParam->StreamProtocol = PROTOCOL_TCP;   /* RTSP interleaved over its TCP connection */
	return RC_OK;
}

/* ---- Decoder ---- */

EXPORT int32_t FenrirelDec_Create(void **decodeClientHandle, StateChangeCB stateChangeCallback, void *callbackData)
{
	Handle *h;
	uint32_t i;
	if (decodeClientHandle == NULL)
		return RC_FAIL_BAD_PARAMETER;
	pthread_mutex_lock(&g_lock);
	h = NewHandle(KIND_DECODER, stateChangeCallback, callbackData);
	if (h != NULL)
		for (i = 0; i < MAX_NB_STREAMS; i++) {
			h->streams[i].state = DEC_STOPPED;
			h->streams[i].param.StreamIndex = i;
			h->streams[i].param.Latency = 200;
			h->streams[i].param.MaxLateness = 20;
			h->streams[i].param.StreamProtocol = 1;      /* UDP unicast */
			h->streams[i].param.DispWindowSize = g_display[0].CanvasSize;
			h->streams[i].param.DispWindowPos.Visible = 1;
			h->streams[i].param.DispWindowPos.ZOrder = i;
			h->streams[i].param.AudioOn = 1;
		}
	pthread_mutex_unlock(&g_lock);
	if (h == NULL)
		return RC_FAIL_NOT_ENOUGH_MEMORY;
	*decodeClientHandle = h;
	return RC_OK;
}

EXPORT int32_t FenrirelDec_Destroy(void *decodeClientHandle)
{
	Handle *h;
	pthread_mutex_lock(&g_lock);
	h = FindHandle(decodeClientHandle, KIND_DECODER);
	if (h != NULL)
		RemoveHandle(h);
	pthread_mutex_unlock(&g_lock);
	if (h == NULL)
		return RC_FAIL;
	free(h);
	return RC_OK;
}

/* Checks the decoder handle and the stream index; returns RC_OK with g_lock held, else unlocked. */
static int LockStream(void *decodeClientHandle, uint32_t streamIndex, Handle **h)
{
	pthread_mutex_lock(&g_lock);
	*h = FindHandle(decodeClientHandle, KIND_DECODER);
	if (*h == NULL) {
		pthread_mutex_unlock(&g_lock);
		return RC_FAIL;
	}
	if (streamIndex >= MAX_NB_STREAMS) {
		pthread_mutex_unlock(&g_lock);
		return RC_FAIL_BAD_PARAMETER;
	}
	return RC_OK;
}

/* What a running stream carries: the size of its display window, at the display's frame rate. */
EXPORT int32_t FenrirelDec_GetStreamInfo(void *decodeClientHandle, uint32_t streamIndex, StreamInfo *streamInfo)
{
	Handle *h;
	int rc = LockStream(decodeClientHandle, streamIndex, &h);
	if (rc != RC_OK)
		return rc;
	if (streamInfo == NULL)
		rc = RC_FAIL_BAD_PARAMETER;
	else {
		DecodeStream *s = &h->streams[streamIndex];
		memset(streamInfo, 0, sizeof(*streamInfo));
		if (s->state != DEC_STOPPED) {
			streamInfo->FrameSize = s->param.UseDispWindow ? s->param.DispWindowSize : g_display[0].CanvasSize;
			streamInfo->FrameRate = g_display[0].VideoParam.Mode.FrameRate;
			streamInfo->AudioOn = s->param.AudioOn;
		}
		snprintf(streamInfo->Address, sizeof(streamInfo->Address), "%s", s->address);
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t FenrirelDec_Start(void *decodeClientHandle, uint32_t streamIndex, const char *address, BOOL waitCPUNotBusy)
{
	Handle *h;
	Event events[2];
	int count = 0, rc;
	(void)waitCPUNotBusy;
	rc = LockStream(decodeClientHandle, streamIndex, &h);
	if (rc != RC_OK)
		return rc;
	if (address == NULL || address[0] == '\0' || strlen(address) >= MAX_STREAM_ADDRESS_SIZE)
		rc = RC_FAIL_BAD_PARAMETER;
	else if (h->streams[streamIndex].state != DEC_STOPPED)
		rc = RC_FAIL_ALREADY_DECODING;
	else {
		DecodeStream *s = &h->streams[streamIndex];
		snprintf(s->address, sizeof(s->address), "%s", address);
		s->startUsec = NowUsec();
		AddEvent(events, &count, streamIndex, DEC_STOPPED, DEC_STARTING, address);
		AddEvent(events, &count, streamIndex, DEC_STARTING, DEC_DECODING, address);
		s->state = DEC_DECODING;
	}
	return UnlockReport(h, events, count, rc);
}

EXPORT int32_t FenrirelDec_Stop(void *decodeClientHandle, uint32_t streamIndex)
{
	Handle *h;
	Event events[2];
	int count = 0, rc = LockStream(decodeClientHandle, streamIndex, &h);
	if (rc != RC_OK)
		return rc;
	if (h->streams[streamIndex].state != DEC_STOPPED) {
		DecodeStream *s = &h->streams[streamIndex];
		AddEvent(events, &count, streamIndex, s->state, DEC_STOPPING, s->address);
		AddEvent(events, &count, streamIndex, DEC_STOPPING, DEC_STOPPED, s->address);
		s->state = DEC_STOPPED;
	}
	return UnlockReport(h, events, count, rc);
}

EXPORT int32_t FenrirelDec_GetStatistics(void *decodeClientHandle, uint32_t streamIndex, DecodingStatistics *stats)
{
	Handle *h;
	int rc = LockStream(decodeClientHandle, streamIndex, &h);
	if (rc != RC_OK)
		return rc;
	if (stats == NULL)
		rc = RC_FAIL_BAD_PARAMETER;
	else {
		DecodeStream *s = &h->streams[streamIndex];
		memset(stats, 0, sizeof(*stats));
		stats->CurrentState = s->state;
		if (s->state != DEC_STOPPED) {
			stats->ElapsedTimeUsec = NowUsec() - s->startUsec;
			stats->TotalFrameCount = stats->ElapsedTimeUsec * g_display[0].VideoParam.Mode.FrameRate / 1000000u;
		}
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t FenrirelDec_SetWindowPos(void *decodeClientHandle, uint32_t streamIndex, DecodingWindowPos *position)
{
	Handle *h;
	int rc = LockStream(decodeClientHandle, streamIndex, &h);
	if (rc != RC_OK)
		return rc;
	if (position == NULL)
		rc = RC_FAIL_BAD_PARAMETER;
	else
		h->streams[streamIndex].param.DispWindowPos = *position;
	pthread_mutex_unlock(&g_lock);
	return rc;
}

/* ---- Encoder ---- */

EXPORT int32_t FenrirelEnc_Create(void **encodeServerHandle, StateChangeCB stateChangeCallback, void *callbackData, int32_t serverID)
{
	Handle *h;
	if (encodeServerHandle == NULL || serverID < 0 || serverID > 1)
		return RC_FAIL_BAD_PARAMETER;
	pthread_mutex_lock(&g_lock);
	h = NewHandle(KIND_ENCODER, stateChangeCallback, callbackData);
	if (h != NULL) {
		h->encoderServerId = serverID;
		h->encoderState = ENC_OPENED;
	}
	pthread_mutex_unlock(&g_lock);
	if (h == NULL)
		return RC_FAIL_NOT_ENOUGH_MEMORY;
	*encodeServerHandle = h;
	return RC_OK;
}

EXPORT int32_t FenrirelEnc_Destroy(void *encodeServerHandle, int32_t serverID)
{
	Handle *h;
	int rc = RC_OK;
	pthread_mutex_lock(&g_lock);
	h = FindHandle(encodeServerHandle, KIND_ENCODER);
	if (h == NULL)
		rc = RC_FAIL;
	else if (serverID != h->encoderServerId)
		rc = RC_FAIL_BAD_PARAMETER;
	else
		RemoveHandle(h);
	pthread_mutex_unlock(&g_lock);
	if (rc == RC_OK)
		free(h);
	return rc;
}

/* The default pixmap (shown while there is no input signal) is only read during the call. */
EXPORT int32_t FenrirelEnc_Start(void *encodeServerHandle, const Pixmap *defaultPixmap, int32_t channelID, BOOL waitCPUNotBusy)
{
	Handle *h;
	Event events[1];
	int count = 0, rc = RC_OK;
	(void)channelID;
	(void)waitCPUNotBusy;
	pthread_mutex_lock(&g_lock);
	h = FindHandle(encodeServerHandle, KIND_ENCODER);
	if (h == NULL)
		rc = RC_FAIL;
	else if (defaultPixmap != NULL && defaultPixmap->Buffer == NULL && defaultPixmap->Size.Width * defaultPixmap->Size.Height > 0)
		rc = RC_FAIL_BAD_PARAMETER;
	else if (h->encoderState != ENC_STARTED) {
		h->encoderStartUsec = NowUsec();
		AddEvent(events, &count, 0, h->encoderState, ENC_STARTED, "");
		h->encoderState = ENC_STARTED;
	}
	return UnlockReport(h, events, count, rc);
}

EXPORT int32_t FenrirelEnc_Stop(void *encodeServerHandle, int32_t channelID, uint32_t minFileDuration)
{
	Handle *h;
	Event events[1];
	int count = 0, rc = RC_OK;
	(void)channelID;
	(void)minFileDuration;
	pthread_mutex_lock(&g_lock);
	h = FindHandle(encodeServerHandle, KIND_ENCODER);
	if (h == NULL)
		rc = RC_FAIL;
	else if (h->encoderState == ENC_STARTED) {
		AddEvent(events, &count, 0, ENC_STARTED, ENC_OPENED, "");
		h->encoderState = ENC_OPENED;
	}
	return UnlockReport(h, events, count, rc);
}

EXPORT int32_t FenrirelEnc_GetCapturedSignalInfos(void *encodeServerHandle, int32_t port, BOOL *videoSignalPresent,
                                                  VideoMode *videoMode, BOOL *audioSignalPresent, AudioCaptureParam *audioParam)
{
	int rc = RC_OK;
	pthread_mutex_lock(&g_lock);
	if (FindHandle(encodeServerHandle, KIND_ENCODER) == NULL)
		rc = RC_FAIL;
	else if (port < 0 || port >= VIDEO_IN_PORT_COUNT || !videoSignalPresent || !videoMode || !audioSignalPresent || !audioParam)
		rc = RC_FAIL_BAD_PARAMETER;
	else {
		/* The source sends the preferred mode of the EDID the input advertises. */
		*videoSignalPresent = PreferredMode(g_inputEdid, g_inputEdidSize, videoMode);
		if (!*videoSignalPresent)
			memset(videoMode, 0, sizeof(*videoMode));
		*audioSignalPresent = *videoSignalPresent && g_audioCapture.Port != PORT_NIL;
		*audioParam = g_audioCapture;
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t FenrirelEnc_GetInputEdid(void *encodeServerHandle, int32_t port, uint32_t bufferSize, uint8_t *edidBuffer, uint32_t *outBufferSize)
{
	int rc = RC_FAIL;
	pthread_mutex_lock(&g_lock);
	if (FindHandle(encodeServerHandle, KIND_ENCODER) != NULL)
		rc = (port < 0 || port >= VIDEO_IN_PORT_COUNT) ? RC_FAIL_BAD_PARAMETER
		     : CopyEdid(g_inputEdid, g_inputEdidSize, bufferSize, edidBuffer, outBufferSize);
	pthread_mutex_unlock(&g_lock);
	return rc;
}

/* An EDID is one to four whole 128-byte blocks. */
EXPORT int32_t FenrirelEnc_SetInputEdid(void *encodeServerHandle, int32_t port, uint32_t bufferSize, uint8_t *edidBuffer)
{
	int rc = RC_OK;
	pthread_mutex_lock(&g_lock);
	if (FindHandle(encodeServerHandle, KIND_ENCODER) == NULL)
		rc = RC_FAIL;
	else if (port < 0 || port >= VIDEO_IN_PORT_COUNT || edidBuffer == NULL || bufferSize == 0
	         || bufferSize % EDID_BLOCK_SIZE != 0 || bufferSize > MAX_EDID_SIZE)
		rc = RC_FAIL_BAD_PARAMETER;
	else {
		memcpy(g_inputEdid, edidBuffer, bufferSize);
		g_inputEdidSize = bufferSize;
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}

/* Statistics of the running stream: frames at the captured rate over the frame rate divider,
   bits at the target bitrate, free space where recordings go. */
EXPORT int32_t FenrirelEnc_GetStatistics(void *encodeServerHandle, EncodingStatistics *stats, int32_t channelID)
{
	Handle *h;
	VideoMode mode;
	struct statvfs fs;
	char recordPath[sizeof(g_encoding.RecordPath)] = "";
	int rc = RC_OK;
	(void)channelID;
	pthread_mutex_lock(&g_lock);
	h = FindHandle(encodeServerHandle, KIND_ENCODER);
	if (h == NULL)
		rc = RC_FAIL;
	else if (stats == NULL)
		rc = RC_FAIL_BAD_PARAMETER;
	else {
		memset(stats, 0, sizeof(*stats));
		stats->CurrentState = h->encoderState;
		if (h->encoderState == ENC_STARTED) {
			uint64_t milliFps = PreferredMode(g_inputEdid, g_inputEdidSize, &mode) ? mode.FrameRate : 0;
			uint64_t divider = g_capture.FrameRateDiv > 0 ? (uint64_t)g_capture.FrameRateDiv : 1;
			stats->ElapsedTimeUsec = NowUsec() - h->encoderStartUsec;
			stats->TotalFrameCount = stats->ElapsedTimeUsec * milliFps / 1000u / divider / 1000000u;
			stats->TotalBitCount = stats->ElapsedTimeUsec * g_encoding.TargetBitrate / 1000u;
			if (stats->ElapsedTimeUsec >= 1000000u) {
				stats->FrameCountInLastSecond = milliFps / 1000u / divider;
				stats->BitCountInLastSecond = (uint64_t)g_encoding.TargetBitrate * 1000u;
			} else {
				stats->FrameCountInLastSecond = stats->TotalFrameCount;
				stats->BitCountInLastSecond = stats->TotalBitCount;
			}
			if (g_encoding.EnableRecording)
				memcpy(recordPath, g_encoding.RecordPath, sizeof(recordPath) - 1);
		}
	}
	pthread_mutex_unlock(&g_lock);
	if (rc == RC_OK && recordPath[0] != '\0' && statvfs(recordPath, &fs) == 0)
		stats->RecordingFreeSpaceBytes = (uint64_t)fs.f_bavail * fs.f_frsize;
	return rc;
}

EXPORT int32_t FenrirelEnc_SetPassThroughMode(void *encodeServerHandle, BOOL enable)
{
	int rc = RC_FAIL;
	pthread_mutex_lock(&g_lock);
	if (FindHandle(encodeServerHandle, KIND_ENCODER) != NULL) {
		g_passThrough = enable != 0;
		rc = RC_OK;
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t FenrirelEnc_GetPassThroughMode(void *encodeServerHandle, BOOL *enable)
{
	int rc = RC_FAIL;
	pthread_mutex_lock(&g_lock);
	if (FindHandle(encodeServerHandle, KIND_ENCODER) != NULL) {
		rc = enable != NULL ? RC_OK : RC_FAIL_BAD_PARAMETER;
		if (enable != NULL)
			*enable = g_passThrough;
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}

/* ---- Media files ---- */

static uint32_t Be32(const uint8_t *b) { return ((uint32_t)b[0] << 24) | ((uint32_t)b[1] << 16) | ((uint32_t)b[2] << 8) | b[3]; }
static uint64_t Be64(const uint8_t *b) { return ((uint64_t)Be32(b) << 32) | Be32(b + 4); }

/* Finds the box of a type among the boxes between start and end; gives its payload range. */
static int FindBox(FILE *f, int64_t start, int64_t end, const char *type, int64_t *payload, int64_t *payloadEnd)
{
	uint8_t header[16];
	int64_t pos = start, size, headerSize;
	while (pos + 8 <= end) {
		if (fseeko(f, pos, SEEK_SET) != 0 || fread(header, 1, 8, f) != 8)
			return 0;
		size = Be32(header);
		headerSize = 8;
		if (size == 1) {
			if (fread(header + 8, 1, 8, f) != 8)
				return 0;
			size = (int64_t)Be64(header + 8);
			headerSize = 16;
		} else if (size == 0)
			size = end - pos;
		if (size < headerSize)
			return 0;
		if (memcmp(header + 4, type, 4) == 0) {
			*payload = pos + headerSize;
			*payloadEnd = pos + size < end ? pos + size : end;
			return 1;
		}
		pos += size;
	}
	return 0;
}

/* Reads an MP4/MOV file: its track types (from each track's handler) and its duration. */
static int ReadMovie(FILE *f, int32_t *trackTypes, uint64_t *durationUsec)
{
	uint8_t b[32], ftyp[8];
	int64_t end, moov, moovEnd, p, pEnd, pos, trakEnd, mdia, mdiaEnd;
	fseeko(f, 0, SEEK_END);
	end = ftello(f);
	*trackTypes = TRACK_NONE;
	*durationUsec = 0;
	rewind(f);
	if (fread(ftyp, 1, 8, f) != 8 || memcmp(ftyp + 4, "ftyp", 4) != 0)
		return 0;
	if (!FindBox(f, 0, end, "moov", &moov, &moovEnd))
		return 1;
	if (FindBox(f, moov, moovEnd, "mvhd", &p, &pEnd) && fseeko(f, p, SEEK_SET) == 0 && fread(b, 1, 32, f) == 32) {
		uint64_t scale = b[0] == 1 ? Be32(b + 20) : Be32(b + 12);
		uint64_t duration = b[0] == 1 ? Be64(b + 24) : Be32(b + 16);
		if (scale > 0)
			*durationUsec = duration * 1000000u / scale;
	}
	for (pos = moov; FindBox(f, pos, moovEnd, "trak", &p, &trakEnd); pos = trakEnd)
		if (FindBox(f, p, trakEnd, "mdia", &mdia, &mdiaEnd) && FindBox(f, mdia, mdiaEnd, "hdlr", &p, &pEnd)
		    && fseeko(f, p + 8, SEEK_SET) == 0 && fread(b, 1, 4, f) == 4) {
			if (memcmp(b, "vide", 4) == 0)
				*trackTypes |= TRACK_VIDEO;
			else if (memcmp(b, "soun", 4) == 0)
				*trackTypes |= TRACK_AUDIO;
		}
	return 1;
}

/* Track types of a media file: a movie's video and audio tracks, or a still picture. */
static int FileFormat(const char *filePath, int32_t *types, uint64_t *durationUsec)
{
	uint8_t magic[8] = { 0 };
	FILE *f = fopen(filePath, "rb");
	*types = TRACK_NONE;
	*durationUsec = 0;
	if (f == NULL)
		return RC_FAIL_MISSING_RESOURCE;
	if (!ReadMovie(f, types, durationUsec)) {
		rewind(f);
		if (fread(magic, 1, sizeof(magic), f) >= 2
		    && (memcmp(magic, "\x89PNG", 4) == 0 || memcmp(magic, "\xFF\xD8\xFF", 3) == 0 || memcmp(magic, "BM", 2) == 0))
			*types = TRACK_STATIC_IMAGE;
	}
	fclose(f);
	return RC_OK;
}

EXPORT int32_t Fenrirel_GetFileFormatInfos(const char *filePath, int32_t *supportedFormats)
{
	uint64_t duration;
	if (filePath == NULL || supportedFormats == NULL)
		return RC_FAIL_BAD_PARAMETER;
	return FileFormat(filePath, supportedFormats, &duration);
}

/* ---- Local player ---- */

/* Moves the player to a new state; called with g_lock held, the event is reported later. */
static void PlayerState(Handle *h, int newState, Event *events, int *count)
{
	AddEvent(events, count, 0, h->playerState, newState, h->hasCurrent ? h->current.path : "");
	h->playerState = newState;
}

static uint64_t PlayedUsec(Handle *h)
{
	return h->trackPlayedUsec + (h->playerState == PL_PLAYING ? NowUsec() - h->trackStartUsec : 0);
}

/* Plays the queued tracks one after the other, each for its duration. */
static void *PlayerThread(void *arg)
{
	Handle *h = arg;
	Event events[4];
	int count, eos;
	uint32_t eosTrack = 0;
	struct timespec deadline;

	pthread_mutex_lock(&g_lock);
	while (!h->playerQuit) {
		count = 0;
		eos = 0;
		if (h->hasCurrent && (h->skipCurrent || (h->playerState == PL_PLAYING && PlayedUsec(h) >= h->current.durationUsec))) {
			/* end of the track: the pipeline drains, then reports the end of stream */
			if (h->playerState == PL_PLAYING)
				PlayerState(h, PL_BUFFERING, events, &count);
			PlayerState(h, PL_END_OF_STREAM, events, &count);
			eos = !h->skipCurrent;
			eosTrack = h->current.trackId;
			free(h->current.path);
			h->hasCurrent = 0;
			h->skipCurrent = 0;
		}
		if (!h->hasCurrent && h->queueCount > 0) {
			h->current = h->queue[0];
			memmove(h->queue, h->queue + 1, (size_t)(--h->queueCount) * sizeof(QueuedTrack));
			h->hasCurrent = 1;
			h->trackPlayedUsec = 0;
			h->trackStartUsec = NowUsec();
			PlayerState(h, PL_BUFFERING, events, &count);
			PlayerState(h, PL_PLAYING, events, &count);
		}
		if (count > 0) {
			pthread_mutex_unlock(&g_lock);
			Report(h, events, count);
			if (eos && h->trackEosCallback != NULL)
				h->trackEosCallback(eosTrack, &h->trackEosCallbackData);
			pthread_mutex_lock(&g_lock);
			continue;
		}
		if (h->hasCurrent && h->playerState == PL_PLAYING) {
			uint64_t played = PlayedUsec(h);
			uint64_t left = played < h->current.durationUsec ? h->current.durationUsec - played : 0;
			clock_gettime(CLOCK_MONOTONIC, &deadline);
			deadline.tv_sec += (time_t)(left / 1000000u);
			deadline.tv_nsec += (long)(left % 1000000u) * 1000;
			if (deadline.tv_nsec >= 1000000000L) {
				deadline.tv_sec++;
				deadline.tv_nsec -= 1000000000L;
			}
			pthread_cond_timedwait(&h->playerWake, &g_lock, &deadline);
		} else
			pthread_cond_wait(&h->playerWake, &g_lock);
	}
	pthread_mutex_unlock(&g_lock);
	return NULL;
}

EXPORT int32_t FenrirelPlayer_Create(void **localPlayerHandle, StateChangeCB stateChangeCallback, void *stateCallbackData,
                                     TrackEosCB trackEosCallback, void *trackEosCallbackData)
{
	Handle *h;
	pthread_condattr_t attr;
	int rc = RC_OK;
	if (localPlayerHandle == NULL)
		return RC_FAIL_BAD_PARAMETER;
	pthread_mutex_lock(&g_lock);
	h = NewHandle(KIND_PLAYER, stateChangeCallback, stateCallbackData);
	if (h == NULL)
		rc = RC_FAIL_NOT_ENOUGH_MEMORY;
	else {
		h->trackEosCallback = trackEosCallback;
		h->trackEosCallbackData = trackEosCallbackData;
		h->playerState = PL_IDLE;
		pthread_condattr_init(&attr);
		pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
		pthread_cond_init(&h->playerWake, &attr);
		pthread_condattr_destroy(&attr);
		if (pthread_create(&h->playerThread, NULL, PlayerThread, h) != 0) {
			RemoveHandle(h);
			pthread_cond_destroy(&h->playerWake);
			free(h);
			h = NULL;
			rc = RC_FAIL_MISSING_RESOURCE;
		}
	}
	pthread_mutex_unlock(&g_lock);
	if (h != NULL)
		*localPlayerHandle = h;
	return rc;
}

static void FlushQueue(Handle *h)
{
	while (h->queueCount > 0)
		free(h->queue[--h->queueCount].path);
}

EXPORT int32_t FenrirelPlayer_Destroy(void *localPlayerHandle)
{
	Handle *h;
	pthread_mutex_lock(&g_lock);
	h = FindHandle(localPlayerHandle, KIND_PLAYER);
	if (h != NULL) {
		RemoveHandle(h);
		h->playerQuit = 1;
		pthread_cond_signal(&h->playerWake);
	}
	pthread_mutex_unlock(&g_lock);
	if (h == NULL)
		return RC_FAIL;
	if (pthread_equal(pthread_self(), h->playerThread)) {
		pthread_detach(h->playerThread);   /* destroyed from its own callback: leave it to end */
		return RC_OK;
	}
	pthread_join(h->playerThread, NULL);
	FlushQueue(h);
	if (h->hasCurrent)
		free(h->current.path);
	pthread_cond_destroy(&h->playerWake);
	free(h);
	return RC_OK;
}

/* Queues a track; skipCurrent ends the track playing, flushQueue drops the tracks queued before.
   A track plays from StartTime for Playtime milliseconds (0: to the end of the file). */
EXPORT int32_t FenrirelPlayer_Start(void *localPlayerHandle, PlayerTrack *playerTrack, BOOL skipCurrent, BOOL flushQueue)
{
	Handle *h;
	QueuedTrack track;
	int32_t types;
	int rc;
	if (playerTrack == NULL || playerTrack->FilePath == NULL)
		return RC_FAIL_BAD_PARAMETER;
	rc = FileFormat(playerTrack->FilePath, &types, &track.durationUsec);
	if (rc != RC_OK)
		return rc;
	track.trackId = playerTrack->TrackId;
	track.trackType = types & playerTrack->TrackType;
	track.durationUsec = (uint64_t)playerTrack->StartTime * 1000u < track.durationUsec ? track.durationUsec - (uint64_t)playerTrack->StartTime * 1000u : 0;
	if (playerTrack->Playtime > 0 && (uint64_t)playerTrack->Playtime * 1000u < track.durationUsec)
		track.durationUsec = (uint64_t)playerTrack->Playtime * 1000u;

	pthread_mutex_lock(&g_lock);
	h = FindHandle(localPlayerHandle, KIND_PLAYER);
	if (h == NULL)
		rc = RC_FAIL;
	else {
		if (flushQueue)
			FlushQueue(h);
		if (h->queueCount >= MAX_PLAYER_QUEUE)
			rc = RC_FAIL_NOT_ENOUGH_MEMORY;
		else if ((track.path = strdup(playerTrack->FilePath)) == NULL)
			rc = RC_FAIL_NOT_ENOUGH_MEMORY;
		else {
			h->queue[h->queueCount++] = track;
			if (skipCurrent && h->hasCurrent)
				h->skipCurrent = 1;
			pthread_cond_signal(&h->playerWake);
		}
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}

EXPORT int32_t FenrirelPlayer_Pause(void *localPlayerHandle)
{
	Handle *h;
	Event events[1];
	int count = 0, rc = RC_OK;
	pthread_mutex_lock(&g_lock);
	h = FindHandle(localPlayerHandle, KIND_PLAYER);
	if (h == NULL)
		rc = RC_FAIL;
	else if (h->playerState != PL_PLAYING)
		rc = RC_FAIL_INVALID_OPERATION;
	else {
		h->trackPlayedUsec = PlayedUsec(h);
		PlayerState(h, PL_PAUSED, events, &count);
		pthread_cond_signal(&h->playerWake);
	}
	return UnlockReport(h, events, count, rc);
}

EXPORT int32_t FenrirelPlayer_Resume(void *localPlayerHandle)
{
	Handle *h;
	Event events[1];
	int count = 0, rc = RC_OK;
	pthread_mutex_lock(&g_lock);
	h = FindHandle(localPlayerHandle, KIND_PLAYER);
	if (h == NULL)
		rc = RC_FAIL;
	else if (!h->hasCurrent || h->playerState != PL_PAUSED)
		rc = RC_FAIL_INVALID_OPERATION;
	else {
		h->trackStartUsec = NowUsec();
		PlayerState(h, PL_PLAYING, events, &count);
		pthread_cond_signal(&h->playerWake);
	}
	return UnlockReport(h, events, count, rc);
}

/* Stops the track playing and drops the queued ones. */
EXPORT int32_t FenrirelPlayer_Stop(void *localPlayerHandle)
{
	Handle *h;
	Event events[1];
	int count = 0, rc = RC_OK;
	pthread_mutex_lock(&g_lock);
	h = FindHandle(localPlayerHandle, KIND_PLAYER);
	if (h == NULL)
		rc = RC_FAIL;
	else {
		FlushQueue(h);
		if (h->playerState != PL_IDLE)
			PlayerState(h, PL_IDLE, events, &count);
		if (h->hasCurrent) {
			free(h->current.path);
			h->hasCurrent = 0;
			h->skipCurrent = 0;
		}
		pthread_cond_signal(&h->playerWake);
	}
	return UnlockReport(h, events, count, rc);
}

EXPORT int32_t FenrirelPlayer_GetStatistics(void *localPlayerHandle, PlayerStatistics *stats)
{
	Handle *h;
	int rc = RC_OK;
	pthread_mutex_lock(&g_lock);
	h = FindHandle(localPlayerHandle, KIND_PLAYER);
	if (h == NULL)
		rc = RC_FAIL;
	else if (stats == NULL)
		rc = RC_FAIL_BAD_PARAMETER;
	else {
		memset(stats, 0, sizeof(*stats));
		stats->CurrentState = h->playerState;
		if (h->hasCurrent) {
			stats->ElapsedTimeUsec = PlayedUsec(h);
			if (h->current.trackType & (TRACK_VIDEO | TRACK_STATIC_IMAGE)) {
				stats->CurrentVideoTrackId = h->current.trackId;
				stats->VideoTimeUsec = stats->ElapsedTimeUsec;
			}
			if (h->current.trackType & TRACK_AUDIO) {
				stats->CurrentAudioTrackId = h->current.trackId;
				stats->AudioTimeUsec = stats->ElapsedTimeUsec;
			}
		}
	}
	pthread_mutex_unlock(&g_lock);
	return rc;
}
