/*
 * Stand-in for clientcomm.dll, the native transport that Provider/CldTcpProvider.cs DllImports
 * (the identify-code path). Only the members the program calls. Built with gcc as libclientcomm.so
 * next to the program; Mono loads it for DllImport("clientcomm.dll"). On Windows it builds as clientcomm.dll
 * with MinGW-w64 gcc (see the _WIN32 block).
 * Frames are those of lib/Zaltetec.Monitoring.Client/Wire.cs:
 *   int32 payload length | uint16 message type | uint32 identify code | payload   (little-endian)
 * Each posted message goes out under a fresh identify code, which is returned; a reader thread per
 * server hands every received frame to the handler registered for that server.
 */
#ifdef _WIN32
/* Windows (32-bit, as the program runs there): i686-w64-mingw32-gcc -shared -O2 -static -pthread -Wl,--exclude-libs,ALL -o clientcomm.dll clientcomm.c -lws2_32 */
#include <winsock2.h>
#include <ws2tcpip.h>
#define close closesocket
#define MSG_NOSIGNAL 0
#define SHUT_RDWR SD_BOTH
#else
#include <arpa/inet.h>
#include <netinet/in.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>
#endif
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int (*FN_MSG_HANDLE)(uint32_t ulIdentifyCode, uint16_t unMsgType, void *pstMsg, int32_t lMsgLen);

typedef struct {
    int32_t lServerType;
    char pcServerIpAddr[32];
    int32_t lServerPort;
    FN_MSG_HANDLE fnMsgHandle;
} ST_SERVERINFO_PARAM;

typedef struct {
    int used, type, port, fd;
    char ip[32];
    FN_MSG_HANDLE handler;
    pthread_mutex_t lock;
} server_t;

typedef struct { server_t *s; int fd; } reader_arg;

#define MAX_SERVERS 4
static server_t servers[MAX_SERVERS];
static pthread_mutex_t table_lock = PTHREAD_MUTEX_INITIALIZER;
static uint32_t last_code;

static int io_all(int fd, uint8_t *p, int len, int writing)
{
    while (len > 0) {
        ssize_t n = writing ? send(fd, p, len, MSG_NOSIGNAL) : recv(fd, p, len, 0);
        if (n <= 0) return -1;
        p += n;
        len -= n;
    }
    return 0;
}

static void *reader(void *a)
{
    reader_arg arg = *(reader_arg *)a;
    uint8_t head[10];
    free(a);
    while (io_all(arg.fd, head, 10, 0) == 0) {
        int32_t len; uint16_t type; uint32_t code;
        memcpy(&len, head, 4); memcpy(&type, head + 4, 2); memcpy(&code, head + 6, 4);
        if (len < 0 || len > (64 << 20)) break;
        uint8_t *msg = malloc(len + 1);
        if (!msg || io_all(arg.fd, msg, len, 0) != 0) { free(msg); break; }
        if (arg.s->handler) arg.s->handler(code, type, msg, len);
        free(msg);
    }
    pthread_mutex_lock(&arg.s->lock);
    if (arg.s->fd == arg.fd) arg.s->fd = -1;
    pthread_mutex_unlock(&arg.s->lock);
    close(arg.fd);
    return NULL;
}

/* (Re)connects a server and starts its reader; called with s->lock held. */
static int open_server(server_t *s)
{
    struct sockaddr_in addr;
#ifdef _WIN32
    DWORD tv = 3000; /* Winsock takes the send timeout in milliseconds */
#else
    struct timeval tv = { 3, 0 };
#endif
    pthread_t t;
    if (s->fd >= 0) shutdown(s->fd, SHUT_RDWR);
    s->fd = -1;
    memset(&addr, 0, sizeof addr);
    addr.sin_family = AF_INET;
    addr.sin_port = htons(s->port);
#ifdef _WIN32
    static int started;
    WSADATA wsa;
    if (!started) started = WSAStartup(MAKEWORD(2, 2), &wsa) == 0;
#endif
    if (inet_pton(AF_INET, s->ip, &addr.sin_addr) != 1) return -1;
    int fd = socket(AF_INET, SOCK_STREAM, 0);
    if (fd < 0) return -1;
    setsockopt(fd, SOL_SOCKET, SO_SNDTIMEO, (const char *)&tv, sizeof tv);
    if (connect(fd, (struct sockaddr *)&addr, sizeof addr) != 0) { close(fd); return -1; }
    reader_arg *arg = malloc(sizeof *arg);
    arg->s = s;
    arg->fd = fd;
    s->fd = fd;
    if (pthread_create(&t, NULL, reader, arg) != 0) { free(arg); close(fd); s->fd = -1; return -1; }
    pthread_detach(t);
    return 0;
}

static server_t *find_server(int type, int create)
{
    server_t *found = NULL;
    pthread_mutex_lock(&table_lock);
    for (int i = 0; i < MAX_SERVERS && !found; i++)
        if (servers[i].used && servers[i].type == type) found = &servers[i];
    for (int i = 0; i < MAX_SERVERS && !found && create; i++)
        if (!servers[i].used) {
            found = &servers[i];
            found->used = 1;
            found->type = type;
            found->fd = -1;
            pthread_mutex_init(&found->lock, NULL);
        }
    pthread_mutex_unlock(&table_lock);
    return found;
}

int InitHwCommEx(ST_SERVERINFO_PARAM *table, int count)
{
    int ret = 0;
    for (int i = 0; i < count; i++) {
        server_t *s = find_server(table[i].lServerType, 1);
        if (!s) return -1;
        pthread_mutex_lock(&s->lock);
        strncpy(s->ip, table[i].pcServerIpAddr, sizeof s->ip - 1);
        s->port = table[i].lServerPort;
        s->handler = table[i].fnMsgHandle;
        if (open_server(s) != 0) ret = -1;
        pthread_mutex_unlock(&s->lock);
    }
    return ret;
}

int InitHwComm(const char *ip, int port, FN_MSG_HANDLE handler)
{
    ST_SERVERINFO_PARAM p;
    memset(&p, 0, sizeof p);
    strncpy(p.pcServerIpAddr, ip, sizeof p.pcServerIpAddr - 1);
    p.lServerPort = port;
    p.fnMsgHandle = handler;
    return InitHwCommEx(&p, 1);
}

/* Returns the identify code the message went out under, 0 when it could not be sent. */
uint32_t PostHwCommMsgEx(int serverType, uint8_t cmdType, uint16_t msgType, void *buf, int32_t len)
{
    server_t *s = find_server(serverType, 0);
    uint32_t code;
    (void)cmdType;
    if (!s || len < 0) return 0;
    while ((code = __sync_add_and_fetch(&last_code, 1)) == 0) ;
    uint8_t *frame = malloc(10 + len);
    memcpy(frame, &len, 4); memcpy(frame + 4, &msgType, 2); memcpy(frame + 6, &code, 4);
    if (len) memcpy(frame + 10, buf, len);
    pthread_mutex_lock(&s->lock);
    if (s->fd < 0) open_server(s);
    if (s->fd < 0 || io_all(s->fd, frame, 10 + len, 1) != 0) {
        if (s->fd >= 0) shutdown(s->fd, SHUT_RDWR);
        code = 0;
    }
    pthread_mutex_unlock(&s->lock);
    free(frame);
    return code;
}

uint32_t PostHwCommMsg(uint8_t cmdType, uint16_t msgType, void *buf, int32_t len)
{
    return PostHwCommMsgEx(0, cmdType, msgType, buf, len);
}

int SetHwCommIpInfoEx(int serverType, const char *ip)
{
    server_t *s = find_server(serverType, 0);
    int ret;
    if (!s) return -1;
    pthread_mutex_lock(&s->lock);
    strncpy(s->ip, ip, sizeof s->ip - 1);
    ret = open_server(s);
    pthread_mutex_unlock(&s->lock);
    return ret;
}

int SetHwCommIpInfo(const char *ip)
{
    return SetHwCommIpInfoEx(0, ip);
}

/* Reversible in-place transform; the same call with flag 1 (encrypt) or 0 (decrypt) undoes itself. */
char *HwCommEncryptBuffer(char *buf, int len, int flag)
{
    (void)flag;
    for (int i = 0; i < len; i++) buf[i] ^= (char)(0xA5 + i * 7);
    return buf;
}
