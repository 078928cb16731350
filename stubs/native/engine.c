/* Stand-in for the native upload engine FreeUploaderForFacebook.dll and the social network behind
 * it, neither of which can be had here. It keeps the queued items and answers their properties as
 * the wrapper (UploadEngineWrapper.cs) expects: 0 is success, item property lengths count the
 * terminator, the MIME length does not. "Uploading" copies each file into a profile folder, named
 * by UPLOAD_ENGINE_PROFILE_DIR (default ~/.upload-engine-profile), on a thread of its own, and
 * reports through the callback struct. UPLOAD_ENGINE_CHUNK_DELAY_MS slows each 64 KiB chunk, like
 * a slow line. Sign-in is a plain stand-in: UE_UserLogin signs in, UE_UserLogOut signs out, and an
 * upload while signed out fails its items. The profile folder's engine.log records what it did. */
#include <errno.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

typedef uint16_t wchar16;

typedef struct {
	void (*filesUploadStarted)(void);
	void (*filesUploadComplete)(void);
	void (*filesUploadFailed)(uint32_t systemError, uint32_t customError);
	void (*fileUploadStarted)(uint64_t itemId);
	void (*fileUploadProgressChanged)(uint64_t itemId, float progress);
	void (*fileUploadComplete)(uint64_t itemId);
	void (*fileUploadFailed)(uint64_t itemId, uint32_t systemError, uint32_t customError);
	void (*userLoginStarted)(void);
	void (*userLoginComplete)(uint32_t systemError, uint32_t customError);
} callbacks_t;

/* Results of the calls. */
enum { E_OK = 0, E_INVALID_ARG = 1, E_NOT_FOUND = 2, E_BUSY = 3, E_BUFFER_TOO_SMALL = 4, E_TIMEOUT = 258 };
/* Custom error codes of a failed item. */
enum { C_IO_ERROR = 5, C_NOT_SIGNED_IN = 7 };
/* The network's error code for a missing sign-in. */
enum { NET_AUTH_ERROR = 190 };

enum { STATUS_PENDING, STATUS_IN_PROCESS, STATUS_PROCESSED, STATUS_FAILED };
static const char *status_text[] = { "Pending", "In-process", "Processed", "Failed" };

typedef struct {
	uint64_t id;
	const char *type;
	int status;
	char *path, *title, *description; /* UTF-8 */
	char network_id[32], post_id[72];
	uint32_t system_error, custom_error, network_error;
	long long size;
} item_t;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t idle = PTHREAD_COND_INITIALIZER;
static item_t **items;
static int item_count, item_capacity;
static uint64_t next_id = 1;
static callbacks_t callbacks;
static volatile int signed_in, busy, stop_requested;
static uint64_t parent_window;

static const char *profile_dir(void)
{
	static char dir[4096];
	const char *env = getenv("UPLOAD_ENGINE_PROFILE_DIR");
	if (env && *env)
		snprintf(dir, sizeof dir, "%s", env);
	else
		snprintf(dir, sizeof dir, "%s/.upload-engine-profile", getenv("HOME") ? getenv("HOME") : "/tmp");
	mkdir(dir, 0755);
	return dir;
}

static void engine_log(const char *format, ...)
{
	char path[4200];
	va_list args;
	snprintf(path, sizeof path, "%s/engine.log", profile_dir());
	FILE *log = fopen(path, "a");
	if (!log)
		return;
	fprintf(log, "%ld ", (long)time(NULL));
	va_start(args, format);
	vfprintf(log, format, args);
	va_end(args);
	fputc('\n', log);
	fclose(log);
}

/* UTF-16 from the wrapper to UTF-8; NULL becomes "". */
static char *to_utf8(const wchar16 *text)
{
	size_t n = 0, j = 0;
	while (text && text[n])
		n++;
	char *out = malloc(n * 3 + 1);
	for (size_t i = 0; i < n; i++) {
		uint32_t c = text[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && text[i + 1] >= 0xDC00 && text[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
		if (c < 0x80)
			out[j++] = c;
		else if (c < 0x800) {
			out[j++] = 0xC0 | c >> 6; out[j++] = 0x80 | (c & 0x3F);
		} else if (c < 0x10000) {
			out[j++] = 0xE0 | c >> 12; out[j++] = 0x80 | (c >> 6 & 0x3F); out[j++] = 0x80 | (c & 0x3F);
		} else {
			out[j++] = 0xF0 | c >> 18; out[j++] = 0x80 | (c >> 12 & 0x3F);
			out[j++] = 0x80 | (c >> 6 & 0x3F); out[j++] = 0x80 | (c & 0x3F);
		}
	}
	out[j] = 0;
	return out;
}

/* UTF-8 back to UTF-16 in the caller's buffer; returns the number of units, without a terminator. */
static uint32_t to_utf16(const char *text, wchar16 *out, uint32_t capacity)
{
	uint32_t n = 0;
	const unsigned char *s = (const unsigned char *)text;
	while (*s) {
		uint32_t c = *s++;
		if (c >= 0xF0) { c = (c & 0x07) << 18; c |= (*s++ & 0x3F) << 12; c |= (*s++ & 0x3F) << 6; c |= *s++ & 0x3F; }
		else if (c >= 0xE0) { c = (c & 0x0F) << 12; c |= (*s++ & 0x3F) << 6; c |= *s++ & 0x3F; }
		else if (c >= 0xC0) { c = (c & 0x1F) << 6; c |= *s++ & 0x3F; }
		if (c >= 0x10000) {
			if (n + 1 < capacity) { out[n] = 0xD800 + ((c - 0x10000) >> 10); out[n + 1] = 0xDC00 + ((c - 0x10000) & 0x3FF); }
			n += 2;
		} else {
			if (n < capacity) out[n] = c;
			n++;
		}
	}
	return n;
}

static const char *mime_of(const char *path)
{
	static const char *table[][2] = {
		{ "jpg", "image/jpeg" }, { "jpeg", "image/jpeg" }, { "png", "image/png" }, { "gif", "image/gif" },
		{ "bmp", "image/bmp" }, { "tif", "image/tiff" }, { "tiff", "image/tiff" },
		{ "mp4", "video/mp4" }, { "m4v", "video/mp4" }, { "mov", "video/quicktime" }, { "avi", "video/x-msvideo" },
		{ "wmv", "video/x-ms-wmv" }, { "mkv", "video/x-matroska" }, { "flv", "video/x-flv" },
		{ "3gp", "video/3gpp" }, { "mpg", "video/mpeg" }, { "mpeg", "video/mpeg" }, { "webm", "video/webm" } };
	const char *dot = strrchr(path, '.');
	if (dot && !strchr(dot, '/'))
		for (size_t i = 0; i < sizeof table / sizeof table[0]; i++)
			if (strcasecmp(dot + 1, table[i][0]) == 0)
				return table[i][1];
	return "";
}

static item_t *find_item(uint64_t id)
{
	for (int i = 0; i < item_count; i++)
		if (items[i]->id == id)
			return items[i];
	return NULL;
}

static void free_item(item_t *item)
{
	free(item->path); free(item->title); free(item->description); free(item);
}

static uint32_t add_item(const char *type, const wchar16 *path, const wchar16 *title, const wchar16 *description, uint64_t *itemId)
{
	if (!path || !*path || !itemId)
		return E_INVALID_ARG;
	item_t *item = calloc(1, sizeof *item);
	item->type = type;
	item->path = to_utf8(path);
	item->title = to_utf8(title);
	item->description = to_utf8(description);
	struct stat info;
	if (stat(item->path, &info) == 0)
		item->size = info.st_size;
	pthread_mutex_lock(&lock);
	item->id = next_id++;
	if (item_count == item_capacity)
		items = realloc(items, (item_capacity = item_capacity * 2 + 8) * sizeof *items);
	items[item_count++] = item;
	*itemId = item->id;
	pthread_mutex_unlock(&lock);
	engine_log("queued %s %llu %s", type, (unsigned long long)item->id, item->path);
	return E_OK;
}

/* Records the I/O failure that errno names on the item; returns 0, "not sent". */
static int io_error(item_t *item)
{
	item->system_error = errno;
	item->custom_error = C_IO_ERROR;
	return 0;
}

/* Sends one item: copies it into the profile folder, reporting the share of bytes copied. */
static int send_item(item_t *item, int delay_ms)
{
	char target[8192];
	const char *base = strrchr(item->path, '/');
	FILE *in = fopen(item->path, "rb"), *out = NULL;
	if (!in)
		return io_error(item);
	fseek(in, 0, SEEK_END);
	item->size = ftell(in);
	fseek(in, 0, SEEK_SET);
	snprintf(item->network_id, sizeof item->network_id, "%ld%04llu", (long)time(NULL), (unsigned long long)item->id);
	snprintf(target, sizeof target, "%s/%s_%s", profile_dir(), item->network_id, base ? base + 1 : item->path);
	out = fopen(target, "wb");
	int ok = out != NULL;
	char buffer[65536];
	size_t n;
	long long done = 0;
	while (ok && !stop_requested && (n = fread(buffer, 1, sizeof buffer, in)) > 0) {
		ok = fwrite(buffer, 1, n, out) == n;
		done += n;
		if (ok && callbacks.fileUploadProgressChanged)
			callbacks.fileUploadProgressChanged(item->id, item->size ? done * 100.0f / item->size : 100.0f);
		if (delay_ms > 0)
			usleep(delay_ms * 1000);
	}
	if (!ok || ferror(in))
		ok = io_error(item);
	if (out && fclose(out) != 0 && ok)
		ok = io_error(item);
	fclose(in);
	if (!ok || stop_requested) {
		remove(target);
		item->network_id[0] = 0;
		return 0;
	}
	if (item->size == 0 && callbacks.fileUploadProgressChanged)
		callbacks.fileUploadProgressChanged(item->id, 100.0f);
	snprintf(item->post_id, sizeof item->post_id, "%s_%s", item->network_id, item->network_id);
	return 1;
}

static void *upload_thread(void *unused)
{
	const char *delay = getenv("UPLOAD_ENGINE_CHUNK_DELAY_MS");
	int delay_ms = delay ? atoi(delay) : 0;
	(void)unused;
	if (callbacks.filesUploadStarted)
		callbacks.filesUploadStarted();
	for (;;) {
		item_t *item = NULL;
		pthread_mutex_lock(&lock);
		for (int i = 0; i < item_count && !stop_requested && !item; i++)
			if (items[i]->status == STATUS_PENDING)
				item = items[i];
		if (item)
			item->status = STATUS_IN_PROCESS;
		pthread_mutex_unlock(&lock);
		if (!item)
			break;
		if (callbacks.fileUploadStarted)
			callbacks.fileUploadStarted(item->id);
		int sent = 0;
		if (!signed_in) {
			item->custom_error = C_NOT_SIGNED_IN;
			item->network_error = NET_AUTH_ERROR;
		} else
			sent = send_item(item, delay_ms);
		if (stop_requested && !sent) {
			item->status = STATUS_PENDING;
			engine_log("stopped %llu", (unsigned long long)item->id);
			break;
		}
		item->status = sent ? STATUS_PROCESSED : STATUS_FAILED;
		engine_log("%s %llu %s system=%u custom=%u", status_text[item->status], (unsigned long long)item->id,
			item->network_id, item->system_error, item->custom_error);
		if (sent && callbacks.fileUploadComplete)
			callbacks.fileUploadComplete(item->id);
		if (!sent && callbacks.fileUploadFailed)
			callbacks.fileUploadFailed(item->id, item->system_error, item->custom_error);
	}
	/* After a stop nothing more is reported. */
	if (!stop_requested && callbacks.filesUploadComplete)
		callbacks.filesUploadComplete();
	pthread_mutex_lock(&lock);
	busy = 0;
	pthread_cond_broadcast(&idle);
	pthread_mutex_unlock(&lock);
	return NULL;
}

uint32_t UE_SetNetProxy(const wchar16 *server, int32_t port, const wchar16 *userLogin, const wchar16 *userPassword)
{
	char *s = to_utf8(server), *u = to_utf8(userLogin);
	(void)userPassword;
	if (*s)
		engine_log("proxy %s:%d user=%s", s, port, u);
	else
		engine_log("no proxy");
	free(s); free(u);
	return E_OK;
}

uint32_t UE_UseSystemNetProxy(void)
{
	const char *proxy = getenv("http_proxy");
	engine_log("system proxy %s", proxy && *proxy ? proxy : "none");
	return E_OK;
}

uint32_t UE_UserLogin(void)
{
	if (callbacks.userLoginStarted)
		callbacks.userLoginStarted();
	signed_in = 1;
	engine_log("signed in, window %llu", (unsigned long long)parent_window);
	if (callbacks.userLoginComplete)
		callbacks.userLoginComplete(0, 0);
	return E_OK;
}

uint32_t UE_UserLogOut(void)
{
	signed_in = 0;
	engine_log("signed out");
	return E_OK;
}

uint32_t UE_IsUserAuthorized(int32_t *authorized)
{
	if (!authorized)
		return E_INVALID_ARG;
	*authorized = signed_in;
	return E_OK;
}

uint32_t UE_SetParentWindowToLogin(uint64_t window)
{
	parent_window = window;
	return E_OK;
}

uint32_t UE_AddVideoToUploadIntoUserProfile(const wchar16 *path, const wchar16 *title, const wchar16 *description, uint64_t *itemId)
{
	return add_item("video", path, title, description, itemId);
}

uint32_t UE_AddPhotoToUploadIntoUserProfile(const wchar16 *path, const wchar16 *name, const wchar16 *description, uint64_t *itemId)
{
	return add_item("photo", path, name, description, itemId);
}

uint32_t UE_StartUpload(void)
{
	pthread_t thread;
	pthread_mutex_lock(&lock);
	if (busy) {
		pthread_mutex_unlock(&lock);
		return E_BUSY;
	}
	busy = 1;
	stop_requested = 0;
	pthread_mutex_unlock(&lock);
	engine_log("upload started");
	if (pthread_create(&thread, NULL, upload_thread, NULL) != 0) {
		busy = 0;
		return errno;
	}
	pthread_detach(thread);
	return E_OK;
}

/* Asks the upload to stop and returns at once: the upload thread may be waiting on the caller. */
uint32_t UE_StopUpload(void)
{
	pthread_mutex_lock(&lock);
	if (busy)
		stop_requested = 1;
	pthread_mutex_unlock(&lock);
	return E_OK;
}

uint32_t UE_WaitUploadCompleteMs(uint32_t milliseconds)
{
	struct timespec until;
	int result = 0;
	clock_gettime(CLOCK_REALTIME, &until);
	until.tv_sec += milliseconds / 1000;
	until.tv_nsec += (milliseconds % 1000) * 1000000L;
	if (until.tv_nsec >= 1000000000L) {
		until.tv_sec++;
		until.tv_nsec -= 1000000000L;
	}
	pthread_mutex_lock(&lock);
	while (busy && result == 0)
		result = pthread_cond_timedwait(&idle, &lock, &until);
	pthread_mutex_unlock(&lock);
	return busy ? E_TIMEOUT : E_OK;
}

uint32_t UE_WaitUploadComplete(void)
{
	pthread_mutex_lock(&lock);
	while (busy)
		pthread_cond_wait(&idle, &lock);
	pthread_mutex_unlock(&lock);
	return E_OK;
}

uint32_t UE_IsUploaderBusy(int32_t *isBusy)
{
	if (!isBusy)
		return E_INVALID_ARG;
	*isBusy = busy;
	return E_OK;
}

uint32_t UE_GetUploadItemsNumber(int32_t *number)
{
	if (!number)
		return E_INVALID_ARG;
	*number = item_count;
	return E_OK;
}

uint32_t UE_GetUploadItemIdByIndex(int32_t index, uint64_t *itemId)
{
	uint32_t result = E_NOT_FOUND;
	pthread_mutex_lock(&lock);
	if (itemId && index >= 0 && index < item_count) {
		*itemId = items[index]->id;
		result = E_OK;
	}
	pthread_mutex_unlock(&lock);
	return result;
}

/* The length written back counts the terminator; a short buffer gets E_BUFFER_TOO_SMALL and the length needed. */
uint32_t UE_GetUploadItemProperty(uint64_t itemId, int32_t property, wchar16 *value, uint32_t *size)
{
	char number[32];
	const char *text = NULL;
	pthread_mutex_lock(&lock);
	item_t *item = find_item(itemId);
	if (!item || !size) {
		pthread_mutex_unlock(&lock);
		return item ? E_INVALID_ARG : E_NOT_FOUND;
	}
	switch (property) {
	case 20: text = item->type; break;
	case 21: text = status_text[item->status]; break;
	case 22: text = item->path; break;
	case 23: text = item->title; break;
	case 24: text = item->description; break;
	case 25: text = mime_of(item->path); break;
	case 26: text = item->network_id; break;
	case 27: text = item->post_id; break;
	case 28: snprintf(number, sizeof number, "%u", item->system_error); text = number; break;
	case 29: snprintf(number, sizeof number, "%u", item->custom_error); text = number; break;
	case 31: snprintf(number, sizeof number, "%u", item->network_error); text = number; break;
	case 32: text = "0"; break;
	case 34: snprintf(number, sizeof number, "%lld", item->size); text = number; break;
	}
	uint32_t result = E_INVALID_ARG;
	if (text) {
		uint32_t length = to_utf16(text, value, value ? *size : 0) + 1;
		result = value && length <= *size ? E_OK : E_BUFFER_TOO_SMALL;
		if (result == E_OK)
			value[length - 1] = 0;
		*size = length;
	}
	pthread_mutex_unlock(&lock);
	return result;
}

uint32_t UE_DeleteUploadItem(uint64_t itemId)
{
	uint32_t result = E_NOT_FOUND;
	pthread_mutex_lock(&lock);
	for (int i = 0; i < item_count; i++)
		if (items[i]->id == itemId) {
			if (items[i]->status == STATUS_IN_PROCESS) {
				result = E_BUSY;
				break;
			}
			free_item(items[i]);
			memmove(items + i, items + i + 1, (item_count - i - 1) * sizeof *items);
			item_count--;
			result = E_OK;
			break;
		}
	pthread_mutex_unlock(&lock);
	return result;
}

uint32_t UE_DeleteAllUploadItems(void)
{
	pthread_mutex_lock(&lock);
	if (busy) {
		pthread_mutex_unlock(&lock);
		return E_BUSY;
	}
	for (int i = 0; i < item_count; i++)
		free_item(items[i]);
	item_count = 0;
	pthread_mutex_unlock(&lock);
	return E_OK;
}

uint32_t UE_SetUploadCallback(callbacks_t callback)
{
	pthread_mutex_lock(&lock);
	callbacks = callback;
	pthread_mutex_unlock(&lock);
	return E_OK;
}

/* The length written back does not count the terminator. Unknown file types give "". */
uint32_t UE_GetFileMimeType(const wchar16 *path, wchar16 *mime, uint32_t *size)
{
	if (!path || !mime || !size)
		return E_INVALID_ARG;
	char *file = to_utf8(path);
	const char *type = mime_of(file);
	free(file);
	uint32_t length = to_utf16(type, mime, *size);
	if (length >= *size) {
		*size = length + 1;
		return E_BUFFER_TOO_SMALL;
	}
	mime[length] = 0;
	*size = length;
	return E_OK;
}
