/*
 * Stand-in for the Windows print spooler (winspool.drv) and for the few gdi32.dll
 * printer calls, for running Fit.Windows.Client under Mono on Linux.
 *
 * It exports only the entry points that PrinterInfo uses to list printers, under the
 * names that Win32Wrapper's imports spell out:
 *   winspool: GetDefaultPrinterW, EnumPrintersW (level 2), OpenPrinterW, ClosePrinter,
 *             GetPrinterW (level 2), DeviceCapabilitiesW (DC_BINS, DC_BINNAMES)
 *   gdi32:    CreateICW, GetDeviceCaps (LOGPIXELSX, LOGPIXELSY), DeleteDC
 * Strings are UTF-16 as in the Win32 Unicode API; errors are reported the Win32 way
 * (FALSE / -1 / NULL plus a Win32 error code in errno, which is what Mono's
 * Marshal.GetLastWin32Error reads for SetLastError=true imports on Linux).
 *
 * The printers are the CUPS queues (cupsGetDests, as Mono's PrinterSettings reads
 * them), the default is CUPS's default. Per queue:
 *   driver name  = printer-make-and-model      port = device-uri
 *   resolution   = option "Resolution" (e.g. 600dpi, 600x300dpi), else 600 dpi
 *   bins         = option "media-source" (comma list of IPP keywords), else "auto"
 * The options are server-side defaults set with lpadmin -o Resolution-default=...
 * and -o media-source-default=... (see setup-cups.sh).
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <cups/cups.h>

#define EXPORT __attribute__((visibility("default")))

typedef uint16_t WCHAR;
typedef uint32_t DWORD;
typedef int32_t BOOL;

/* Win32 error codes */
#define ERROR_SUCCESS                0
#define ERROR_FILE_NOT_FOUND         2
#define ERROR_INVALID_HANDLE         6
#define ERROR_NOT_SUPPORTED          50
#define ERROR_INVALID_PARAMETER      87
#define ERROR_INSUFFICIENT_BUFFER    122
#define ERROR_INVALID_LEVEL          124
#define ERROR_INVALID_PRINTER_NAME   1801

/* DeviceCapabilities / GetDeviceCaps indexes */
#define DC_BINS        6
#define DC_BINNAMES    12
#define BINNAME_CHARS  24
#define LOGPIXELSX     88
#define LOGPIXELSY     90

/* PRINTER_INFO_2 attribute and status bits */
#define PRINTER_ATTRIBUTE_DEFAULT  0x00000004
#define PRINTER_ATTRIBUTE_SHARED   0x00000008
#define PRINTER_ATTRIBUTE_LOCAL    0x00000040
#define PRINTER_STATUS_PAUSED      0x00000001
#define PRINTER_STATUS_PRINTING    0x00000400

/* Windows DMBIN_* numbers for the IPP media-source keywords that have one */
static const struct { const char *keyword; short bin; } known_bins[] = {
	{ "main", 1 }, { "top", 1 }, { "bottom", 2 }, { "middle", 3 }, { "manual", 4 },
	{ "envelope", 5 }, { "auto", 7 }, { "large-capacity", 11 },
};
#define DMBIN_USER 256

typedef struct {
	WCHAR *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment,
	      *pLocation;
	void  *pDevMode;
	WCHAR *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
	void  *pSecurityDescriptor;
	DWORD Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs,
	      AveragePPM;
} PRINTER_INFO_2W;

/* What a printer handle and an information context hold: the queue's name. */
typedef struct { char name[256]; } PRINTER_HANDLE;
typedef struct { int resx, resy; } PRINTER_IC;

static BOOL fail(int error) { errno = error; return 0; }
static BOOL succeed(void) { errno = ERROR_SUCCESS; return 1; }

/* UTF-16 (from the caller) to UTF-8 (for CUPS); NULL stays NULL. */
static char *to_utf8(const WCHAR *w)
{
	if (w == NULL)
		return NULL;
	size_t n = 0;
	while (w[n])
		n++;
	char *s = malloc(n * 3 + 1), *p = s;
	for (size_t i = 0; i < n; i++) {
		uint32_t c = w[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
		if (c < 0x80) { *p++ = (char)c; }
		else if (c < 0x800) { *p++ = 0xC0 | (c >> 6); *p++ = 0x80 | (c & 0x3F); }
		else if (c < 0x10000) { *p++ = 0xE0 | (c >> 12); *p++ = 0x80 | ((c >> 6) & 0x3F); *p++ = 0x80 | (c & 0x3F); }
		else { *p++ = 0xF0 | (c >> 18); *p++ = 0x80 | ((c >> 12) & 0x3F); *p++ = 0x80 | ((c >> 6) & 0x3F); *p++ = 0x80 | (c & 0x3F); }
	}
	*p = 0;
	return s;
}

/* UTF-8 to UTF-16 into out (may be NULL to count); returns the length in WCHARs
 * without the terminator; at most max WCHARs are written (terminator included). */
static size_t to_utf16(const char *s, WCHAR *out, size_t max)
{
	size_t n = 0;
	const unsigned char *p = (const unsigned char *)s;
	while (*p) {
		uint32_t c = *p++;
		if (c >= 0xF0) { c = (c & 0x07) << 18; c |= (*p & 0x3F) << 12; if (*p) p++; c |= (*p & 0x3F) << 6; if (*p) p++; c |= *p & 0x3F; if (*p) p++; }
		else if (c >= 0xE0) { c = (c & 0x0F) << 12; c |= (*p & 0x3F) << 6; if (*p) p++; c |= *p & 0x3F; if (*p) p++; }
		else if (c >= 0xC0) { c = (c & 0x1F) << 6; c |= *p & 0x3F; if (*p) p++; }
		if (c >= 0x10000) {
			if (out && n + 1 < max) out[n] = 0xD800 + ((c - 0x10000) >> 10);
			n++;
			c = 0xDC00 + ((c - 0x10000) & 0x3FF);
		}
		if (out && n + 1 < max) out[n] = (WCHAR)c;
		n++;
	}
	if (out && max > 0) out[n < max ? n : max - 1] = 0;
	return n;
}

/* The queue named name in dests (not an instance), or NULL. */
static cups_dest_t *find_dest(const char *name, int num_dests, cups_dest_t *dests)
{
	if (name == NULL)
		return NULL;
	for (int i = 0; i < num_dests; i++)
		if (dests[i].instance == NULL && strcmp(dests[i].name, name) == 0)
			return &dests[i];
	return NULL;
}

/* Reads the CUPS queues into *dests and returns the one that the UTF-16 name names; when there
   is none, frees them, sets ERROR_INVALID_PRINTER_NAME and returns NULL. */
static cups_dest_t *get_dest(const WCHAR *wname, int *num_dests, cups_dest_t **dests)
{
	char *name = to_utf8(wname);
	*num_dests = cupsGetDests(dests);
	cups_dest_t *dest = find_dest(name, *num_dests, *dests);
	free(name);
	if (dest == NULL) {
		cupsFreeDests(*num_dests, *dests);
		errno = ERROR_INVALID_PRINTER_NAME;
	}
	return dest;
}

/* ---- PRINTER_INFO_2 ---- */

/* Strings of one record, in the order they are laid into the buffer. */
static const char *info_strings(cups_dest_t *dest, int k)
{
	switch (k) {
	case 0: return dest->name;
	case 1: return cupsGetOption("device-uri", dest->num_options, dest->options);
	case 2: return cupsGetOption("printer-make-and-model", dest->num_options, dest->options);
	case 3: return cupsGetOption("printer-info", dest->num_options, dest->options);
	default: return cupsGetOption("printer-location", dest->num_options, dest->options);
	}
}
#define INFO_STRINGS 5

static size_t info_size(cups_dest_t *dest)
{
	size_t size = sizeof(PRINTER_INFO_2W);
	for (int k = 0; k < INFO_STRINGS; k++) {
		const char *s = info_strings(dest, k);
		if (s != NULL)
			size += (to_utf16(s, NULL, 0) + 1) * sizeof(WCHAR);
	}
	return size;
}

/* Fills rec; its strings go at *strings, which moves past them. */
static void fill_info(cups_dest_t *dest, PRINTER_INFO_2W *rec, char **strings)
{
	WCHAR *ws[INFO_STRINGS];
	for (int k = 0; k < INFO_STRINGS; k++) {
		const char *s = info_strings(dest, k);
		ws[k] = NULL;
		if (s != NULL) {
			size_t len = to_utf16(s, NULL, 0) + 1;
			ws[k] = (WCHAR *)*strings;
			to_utf16(s, ws[k], len);
			*strings += len * sizeof(WCHAR);
		}
	}
	memset(rec, 0, sizeof(*rec));
	rec->pPrinterName = ws[0];
	rec->pPortName = ws[1];
	rec->pDriverName = ws[2];
	rec->pComment = ws[3];
	rec->pLocation = ws[4];
	rec->Attributes = PRINTER_ATTRIBUTE_LOCAL | (dest->is_default ? PRINTER_ATTRIBUTE_DEFAULT : 0);
	const char *shared = cupsGetOption("printer-is-shared", dest->num_options, dest->options);
	if (shared != NULL && strcmp(shared, "true") == 0)
		rec->Attributes |= PRINTER_ATTRIBUTE_SHARED;
	rec->Priority = 1;
	const char *state = cupsGetOption("printer-state", dest->num_options, dest->options);
	if (state != NULL && atoi(state) == IPP_PSTATE_PROCESSING)
		rec->Status = PRINTER_STATUS_PRINTING;
	else if (state != NULL && atoi(state) == IPP_PSTATE_STOPPED)
		rec->Status = PRINTER_STATUS_PAUSED;
}

EXPORT BOOL EnumPrintersW(DWORD Flags, WCHAR *Name, DWORD Level, unsigned char *pPrinterEnum,
                          DWORD cbBuf, DWORD *pcbNeeded, DWORD *pcReturned)
{
	(void)Flags; (void)Name;
	if (Level != 2)
		return fail(ERROR_INVALID_LEVEL);

	cups_dest_t *dests;
	int num_dests = cupsGetDests(&dests);
	size_t needed = 0;
	DWORD count = 0;
	for (int i = 0; i < num_dests; i++)
		if (dests[i].instance == NULL) {
			needed += info_size(&dests[i]);
			count++;
		}

	*pcbNeeded = (DWORD)needed;
	*pcReturned = 0;
	if (needed > cbBuf || (needed > 0 && pPrinterEnum == NULL)) {
		cupsFreeDests(num_dests, dests);
		return fail(ERROR_INSUFFICIENT_BUFFER);
	}

	/* the records end to end, then all of their strings */
	PRINTER_INFO_2W *rec = (PRINTER_INFO_2W *)pPrinterEnum;
	char *strings = (char *)(rec + count);
	for (int i = 0; i < num_dests; i++)
		if (dests[i].instance == NULL)
			fill_info(&dests[i], rec++, &strings);
	*pcReturned = count;
	cupsFreeDests(num_dests, dests);
	return succeed();
}

EXPORT BOOL GetDefaultPrinterW(WCHAR *pszBuffer, DWORD *pcchBuffer)
{
	if (pcchBuffer == NULL)
		return fail(ERROR_INVALID_PARAMETER);

	cups_dest_t *dests;
	int num_dests = cupsGetDests(&dests);
	cups_dest_t *dest = cupsGetDest(NULL, NULL, num_dests, dests);
	if (dest == NULL) {
		cupsFreeDests(num_dests, dests);
		return fail(ERROR_FILE_NOT_FOUND);
	}

	DWORD needed = (DWORD)to_utf16(dest->name, NULL, 0) + 1;
	if (pszBuffer == NULL || *pcchBuffer < needed) {
		*pcchBuffer = needed;
		cupsFreeDests(num_dests, dests);
		return fail(ERROR_INSUFFICIENT_BUFFER);
	}
	to_utf16(dest->name, pszBuffer, needed);
	*pcchBuffer = needed;
	cupsFreeDests(num_dests, dests);
	return succeed();
}

EXPORT BOOL OpenPrinterW(WCHAR *pPrinterName, void **phPrinter, void *pDefault)
{
	(void)pDefault;
	if (phPrinter == NULL)
		return fail(ERROR_INVALID_PARAMETER);
	*phPrinter = NULL;

	char *name = to_utf8(pPrinterName);
	cups_dest_t *dests;
	int num_dests = cupsGetDests(&dests);
	cups_dest_t *dest = find_dest(name, num_dests, dests);
	BOOL ok = 0;
	if (dest != NULL && strlen(dest->name) < sizeof(((PRINTER_HANDLE *)0)->name)) {
		PRINTER_HANDLE *h = calloc(1, sizeof(PRINTER_HANDLE));
		strcpy(h->name, dest->name);
		*phPrinter = h;
		ok = 1;
	}
	cupsFreeDests(num_dests, dests);
	free(name);
	return ok ? succeed() : fail(ERROR_INVALID_PRINTER_NAME);
}

EXPORT BOOL ClosePrinter(void *hPrinter)
{
	if (hPrinter == NULL)
		return fail(ERROR_INVALID_HANDLE);
	free(hPrinter);
	return succeed();
}

EXPORT BOOL GetPrinterW(void *hPrinter, DWORD Level, unsigned char *pPrinter, DWORD cbBuf,
                        DWORD *pcbNeeded)
{
	if (hPrinter == NULL)
		return fail(ERROR_INVALID_HANDLE);
	if (Level != 2)
		return fail(ERROR_INVALID_LEVEL);

	cups_dest_t *dests;
	int num_dests = cupsGetDests(&dests);
	cups_dest_t *dest = find_dest(((PRINTER_HANDLE *)hPrinter)->name, num_dests, dests);
	if (dest == NULL) {
		cupsFreeDests(num_dests, dests);
		return fail(ERROR_INVALID_PRINTER_NAME);
	}
	size_t needed = info_size(dest);
	*pcbNeeded = (DWORD)needed;
	if (pPrinter == NULL || needed > cbBuf) {
		cupsFreeDests(num_dests, dests);
		return fail(ERROR_INSUFFICIENT_BUFFER);
	}
	char *strings = (char *)pPrinter + sizeof(PRINTER_INFO_2W);
	fill_info(dest, (PRINTER_INFO_2W *)pPrinter, &strings);
	cupsFreeDests(num_dests, dests);
	return succeed();
}

/* ---- bins ---- */

static short bin_number(const char *keyword, int position)
{
	for (size_t i = 0; i < sizeof(known_bins) / sizeof(known_bins[0]); i++)
		if (strcmp(known_bins[i].keyword, keyword) == 0)
			return known_bins[i].bin;
	if (strncmp(keyword, "tray-", 5) == 0 && atoi(keyword + 5) > 0)
		return (short)(DMBIN_USER + atoi(keyword + 5));
	return (short)(2 * DMBIN_USER + position);
}

EXPORT int DeviceCapabilitiesW(WCHAR *pDevice, WCHAR *pPort, uint16_t fwCapability,
                               void *pOutput, void *pDevMode)
{
	(void)pPort; (void)pDevMode;
	if (fwCapability != DC_BINS && fwCapability != DC_BINNAMES) {
		errno = ERROR_NOT_SUPPORTED;
		return -1;
	}

	cups_dest_t *dests;
	int num_dests;
	cups_dest_t *dest = get_dest(pDevice, &num_dests, &dests);
	if (dest == NULL)
		return -1;

	const char *sources = cupsGetOption("media-source", dest->num_options, dest->options);
	char *list = strdup(sources != NULL && *sources ? sources : "auto");
	int count = 0;
	char *save = NULL;
	for (char *kw = strtok_r(list, ",", &save); kw != NULL; kw = strtok_r(NULL, ",", &save), count++) {
		if (pOutput == NULL)
			continue;
		if (fwCapability == DC_BINS) {
			((short *)pOutput)[count] = bin_number(kw, count + 1);
		} else {
			/* a 24-character field, zero-padded; a 24-character name has no terminator */
			WCHAR field[BINNAME_CHARS + 1];
			memset(field, 0, sizeof(field));
			to_utf16(kw, field, BINNAME_CHARS + 1);
			memcpy((WCHAR *)pOutput + count * BINNAME_CHARS, field, BINNAME_CHARS * sizeof(WCHAR));
		}
	}
	free(list);
	cupsFreeDests(num_dests, dests);
	errno = ERROR_SUCCESS;
	return count;
}

/* ---- gdi32: information context ---- */

EXPORT void *CreateICW(WCHAR *pszDriver, WCHAR *pszDevice, WCHAR *pszPort, void *pdm)
{
	(void)pszDriver; (void)pszPort; (void)pdm;
	cups_dest_t *dests;
	int num_dests;
	cups_dest_t *dest = get_dest(pszDevice, &num_dests, &dests);
	if (dest == NULL)
		return NULL;

	PRINTER_IC *ic = calloc(1, sizeof(PRINTER_IC));
	ic->resx = ic->resy = 600;
	const char *res = cupsGetOption("Resolution", dest->num_options, dest->options);
	if (res != NULL && sscanf(res, "%dx%d", &ic->resx, &ic->resy) == 1)
		ic->resy = ic->resx;
	cupsFreeDests(num_dests, dests);
	errno = ERROR_SUCCESS;
	return ic;
}

EXPORT BOOL DeleteDC(void *hdc)
{
	if (hdc == NULL)
		return fail(ERROR_INVALID_HANDLE);
	free(hdc);
	return succeed();
}

EXPORT int GetDeviceCaps(void *hdc, int index)
{
	if (hdc == NULL) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	errno = ERROR_SUCCESS;
	switch (index) {
	case LOGPIXELSX: return ((PRINTER_IC *)hdc)->resx;
	case LOGPIXELSY: return ((PRINTER_IC *)hdc)->resy;
	default: return 0;
	}
}
